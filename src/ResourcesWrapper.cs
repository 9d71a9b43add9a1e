using System;
using UnityEngine;

public class ResourcesWrapper
{
    public static Action<string, UnityEngine.Object> interceptAction = null;

    /// <summary>
    /// All loads go through Resources, so paths are relative to a Resources folder and omit the
    /// file extension.
    /// </summary>
    public static UnityEngine.Object Load(string path)
    {
        return Resources.Load(path, typeof(UnityEngine.Object));
    }

    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        // A missing asset yields null, and the cast passes null through.
        return (T)Resources.Load(path, typeof(T));
    }

    public static UnityEngine.Object Load(string path, Type systemTypeInstance)
    {
        return Resources.Load(path, systemTypeInstance);
    }

    public static UnityEngine.Object[] LoadAll(string path)
    {
        return Resources.LoadAll(path, typeof(UnityEngine.Object));
    }

    public static T[] LoadAll<T>(string path) where T : UnityEngine.Object
    {
        return Resources.LoadAll<T>(path);
    }
}
