/*
 * Debug overlay singleton. Monitor returns the live instance or instantiates the scenario prefab.
 * RefreshMonitor creates a named Image under top when given null and hands it back through ref, so
 * later calls reuse it.
 */
using System;
using Elrizo.AssetBundles;
using Elrizo.Legends;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class GenericDebugMonitor : MonoSingleton<GenericDebugMonitor>
{
    public RectTransform top;

    public static GenericDebugMonitor Monitor
    {
        get
        {
            if(IsInstanceValid)
                return Instance;

            return Object.Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "GenericDebugMonitor")).GetComponent<GenericDebugMonitor>();
        }
    }

    public void RefreshMonitor(ref Image image, string monitorName, bool value)
    {
        if (image == null)
        {
            var go = new GameObject(monitorName);
            go.transform.parent = top;
            image = go.AddComponent<Image>();
        }

        // The tint is green for true and red for false, at 30% alpha so the view beneath stays
        // visible.
        image.color = value ? Color.green.WithA(0.3f) : Color.red.WithA(0.3f);
    }
}
