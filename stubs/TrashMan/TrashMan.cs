// Stand-in for prime31's TrashMan object pool: spawns copies of the prefabs set on the scene's TrashMan by name and keeps despawned ones for reuse.
using System.Collections.Generic;
using UnityEngine;

public class TrashMan : MonoBehaviour
{
    // The pooled prefabs, as set up in the scene.
    public List<GameObject> prefabs = new List<GameObject>();

    static TrashMan instance;
    static readonly Dictionary<string, Stack<GameObject>> pooled = new Dictionary<string, Stack<GameObject>>();
    static readonly Dictionary<GameObject, string> spawned = new Dictionary<GameObject, string>();

    void Awake()
    {
        instance = this;
    }

    // A pooled or new copy of the named prefab, active at the given place; null when no bin holds that prefab.
    public static GameObject spawn(string gameObjectName, Vector3 position = default, Quaternion rotation = default)
    {
        if (instance == null) instance = FindObjectOfType<TrashMan>();
        GameObject go = null;
        if (pooled.TryGetValue(gameObjectName, out var stack))
            while (stack.Count > 0 && go == null) go = stack.Pop();
        if (go == null)
        {
            var prefab = instance != null ? instance.prefabs.Find(p => p != null && p.name == gameObjectName) : null;
            if (prefab == null)
            {
                Debug.LogError("TrashMan: no recycle bin for " + gameObjectName);
                return null;
            }
            go = Instantiate(prefab);
            go.name = gameObjectName;
        }
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.SetActive(true);
        spawned[go] = gameObjectName;
        return go;
    }

    // Deactivates a spawned object and keeps it for the next spawn; anything else is destroyed.
    public static void despawn(GameObject go)
    {
        if (go == null) return;
        if (!spawned.TryGetValue(go, out var name))
        {
            Destroy(go);
            return;
        }
        spawned.Remove(go);
        go.SetActive(false);
        if (!pooled.TryGetValue(name, out var stack)) pooled[name] = stack = new Stack<GameObject>();
        stack.Push(go);
    }
}
