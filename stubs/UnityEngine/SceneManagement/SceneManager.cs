// Stand-in for the engine's scenes: Scene, SceneManager with loading by name, the active scene and its events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        SceneManager.SceneData Data => SceneManager.Data(m_Handle);

        public int handle => m_Handle;
        public string name => Data?.Name;
        public string path => Data == null ? null : "Assets/Scenes/" + Data.Name + ".unity";
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data != null && Data.Loaded;
        public bool IsValid() => Data != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { int h = m_Handle; return GameObject.Roots().Where(g => g.m_Scene.m_Handle == h).ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }

        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public string Name; public int BuildIndex; public bool Loaded; }

        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<int> s_Loaded = new List<int>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static int s_NextHandle;
        static int s_Active;
        static int s_DontDestroy;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static SceneData Data(int handle) => s_Scenes.TryGetValue(handle, out var d) ? d : null;
        static Scene NewScene(string name, int buildIndex)
        {
            var handle = ++s_NextHandle;
            s_Scenes[handle] = new SceneData { Name = name, BuildIndex = buildIndex, Loaded = true };
            return new Scene(handle);
        }

        internal static Scene DontDestroyScene
        {
            get
            {
                if (s_DontDestroy == 0) s_DontDestroy = NewScene("DontDestroyOnLoad", -1).m_Handle;
                return new Scene(s_DontDestroy);
            }
        }

        public static int sceneCount => s_Loaded.Count;
        public static int sceneCountInBuildSettings => Engine.Scenes.Count;

        public static Scene GetActiveScene()
        {
            if (s_Active == 0)
            {
                var scene = NewScene("", -1);
                s_Active = scene.m_Handle;
                s_Loaded.Add(s_Active);
            }
            return new Scene(s_Active);
        }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = GetActiveScene();
            s_Active = scene.m_Handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
        public static Scene GetSceneByName(string name) => s_Loaded.Select(h => new Scene(h)).FirstOrDefault(s => s.name == name);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            return Queue(sceneName, mode, op) ? op : null;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            Unload(scene);
            op.Complete();
            return op;
        }

        static string NameOf(int index) => index >= 0 && index < Engine.Scenes.Count ? Engine.Scenes[index].Key : "#" + index;
        static int IndexOf(string name) => Engine.Scenes.FindIndex(p => p.Key == name || p.Key.EndsWith("/" + name));

        static bool Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (IndexOf(name) < 0)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            s_Pending.Add((name, mode, op));
            return true;
        }

        // Loads wait for the next frame; an asynchronous one also waits until allowSceneActivation is set.
        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (p.op != null && (!p.op.allowSceneActivation || p.op.m_StartFrame >= Time.frameCount)) { p.op.progress = 0.9f; continue; }
                s_Pending.Remove(p);
                LoadNow(p.name, p.mode);
                p.op?.Complete();
            }
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            int index = IndexOf(name);
            if (index < 0) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings."); return; }
            GameObject[] carried = Array.Empty<GameObject>();
            if (mode == LoadSceneMode.Single)
                foreach (var h in s_Loaded.ToArray())
                {
                    // Objects made before the first scene (BeforeSceneLoad) become part of it.
                    if (s_Scenes[h].BuildIndex < 0 && s_Scenes[h].Name == "") carried = new Scene(h).GetRootGameObjects();
                    else Unload(new Scene(h));
                }
            var scene = NewScene(Engine.Scenes[index].Key, index);
            foreach (var go in carried) go.m_Scene = scene;
            s_Loaded.RemoveAll(h => s_Scenes[h].Name == "" && s_Scenes[h].BuildIndex < 0 && mode == LoadSceneMode.Single);
            s_Loaded.Add(scene.m_Handle);
            var previous = s_Active;
            s_Active = scene.m_Handle;
            Time.LevelLoadTime = Time.time;
            var build = Engine.Scenes[index].Value;
            if (build != null) Engine.BuildDeferred(build);
            if (mode == LoadSceneMode.Additive && Data(previous)?.Loaded == true) s_Active = previous;
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(Scene scene)
        {
            foreach (var go in scene.GetRootGameObjects()) go.DestroyNow();
            s_Scenes[scene.m_Handle].Loaded = false;
            s_Loaded.Remove(scene.m_Handle);
            if (s_Active == scene.m_Handle) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : 0;
            sceneUnloaded?.Invoke(scene);
        }
    }
}
