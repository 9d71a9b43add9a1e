// The stand-in's own entry: the frame loop with simulated time that plays the engine's part for the program's start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> AllGameObjects = new List<GameObject>();
        internal static readonly List<ScriptableObject> AllScriptableObjects = new List<ScriptableObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        static readonly List<Behaviour> s_Live = new List<Behaviour>();
        static readonly HashSet<Behaviour> s_LiveSet = new HashSet<Behaviour>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> s_DestroyLater = new List<(Object, float)>();
        static List<Behaviour> s_Deferred;
        static Assembly[] s_Assemblies;
        internal static bool QuitRequested;
        internal static bool Running;

        // Scenes as in the build settings: name → what builds its objects (null for an empty scene), in build order.
        public static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        // Length of one simulated frame in seconds.
        public static float FrameLength = 1f / 60f;
        // Folder that Resources.Load reads; by default the Resources folder next to the program.
        public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        // Folder for Application.persistentDataPath; by default one under the user's data folder.
        public static string PersistentDataPath;
        public static bool IsQuitting => QuitRequested;
        // The code given to Application.Quit.
        public static int ExitCode { get; internal set; }

        internal sealed class InvokeEntry
        {
            public readonly MonoBehaviour Owner; public readonly string Method; public float At; public readonly float Repeat;
            public InvokeEntry(MonoBehaviour owner, string method, float at, float repeat) { Owner = owner; Method = method; At = at; Repeat = repeat; }
        }

        // Plays the engine's start: [RuntimeInitializeOnLoadMethod] methods by load type around the first scene, then frames
        // until Application.Quit or maxFrames (negative: no limit). Returns the number of frames run.
        public static int Run(string firstScene, int maxFrames, params Assembly[] assemblies)
        {
            Initialize(assemblies);
            LoadFirstScene(firstScene);
            return RunFrames(maxFrames);
        }

        public static void Initialize(params Assembly[] assemblies)
        {
            s_Assemblies = assemblies != null && assemblies.Length > 0 ? assemblies : AppDomain.CurrentDomain.GetAssemblies();
            Running = true;
            RunInitializers(RuntimeInitializeLoadType.SubsystemRegistration);
            RunInitializers(RuntimeInitializeLoadType.AfterAssembliesLoaded);
            RunInitializers(RuntimeInitializeLoadType.BeforeSplashScreen);
        }

        public static void LoadFirstScene(string name)
        {
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            if (name != null) SceneManager.LoadNow(name, LoadSceneMode.Single);
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        public static int RunFrames(int maxFrames)
        {
            int n = 0;
            while (!QuitRequested && (maxFrames < 0 || n < maxFrames)) { RunFrame(); n++; }
            if (QuitRequested) Shutdown();
            return n;
        }

        static void RunInitializers(RuntimeInitializeLoadType type)
        {
            foreach (var asm in s_Assemblies ?? Array.Empty<Assembly>())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr == null || attr.loadType != type || m.GetParameters().Length != 0) continue;
                        try { m.Invoke(null, null); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    }
            }
        }

        // One frame: time, pending scene loads, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, Destroy, end of frame.
        public static void RunFrame()
        {
            Running = true;
            Time.Advance(FrameLength);
            SceneManager.ProcessPending();
            var due = s_NextFrame.ToArray();
            s_NextFrame.Clear();
            foreach (var a in due)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var b in LiveBehaviours())
                if (b is MonoBehaviour mb && !mb.m_Started && mb.isActiveAndEnabled) mb.RunStart();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixed();
                foreach (var b in LiveBehaviours())
                    if (b is MonoBehaviour mb && mb.m_Started && mb.isActiveAndEnabled) mb.Message("FixedUpdate");
                ResumeCoroutines(1);
                Time.EndFixed();
            }
            foreach (var b in LiveBehaviours())
                if (b is MonoBehaviour mb && mb.m_Started && mb.isActiveAndEnabled) mb.Message("Update");
            ResumeCoroutines(0);
            RunInvokes();
            foreach (var b in LiveBehaviours())
                if (b is MonoBehaviour mb && mb.m_Started && mb.isActiveAndEnabled) mb.Message("LateUpdate");
            for (int i = s_DestroyLater.Count - 1; i >= 0; i--)
                if (s_DestroyLater[i].at <= Time.time) { var o = s_DestroyLater[i].obj; s_DestroyLater.RemoveAt(i); Object.Destroy(o); }
            FlushDestroyed();
            ResumeCoroutines(2);
            FlushDestroyed();
        }

        static IEnumerable<Behaviour> LiveBehaviours()
        {
            s_Live.RemoveAll(b => b.m_Destroyed && s_LiveSet.Remove(b));
            return s_Live.ToArray();
        }

        static void ResumeCoroutines(int phase)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                co.Resume(phase);
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in Invokes.ToArray())
            {
                if (inv.At > Time.time || !Invokes.Contains(inv)) continue;
                if (inv.Owner == null) { Invokes.Remove(inv); continue; }
                if (inv.Repeat > 0f) inv.At += inv.Repeat; else Invokes.Remove(inv);
                if (inv.Owner.gameObject.activeInHierarchy && !inv.Owner.Message(inv.Method))
                    Debug.LogError($"Trying to Invoke method: {inv.Owner.GetType().Name}.{inv.Method} couldn't be called.");
            }
        }

        static readonly List<Action> s_NextFrame = new List<Action>();
        internal static void AtNextFrame(Action action) => s_NextFrame.Add(action);

        internal static void Enabled(Behaviour b)
        {
            if (s_LiveSet.Add(b)) s_Live.Add(b);
        }

        // While a scene is built every Awake/OnEnable waits until all its objects exist, as with a scene loaded from disk.
        internal static bool DeferActivation(Behaviour b)
        {
            if (s_Deferred == null) return false;
            s_Deferred.Add(b);
            return true;
        }
        internal static void BuildDeferred(Action build)
        {
            var outer = s_Deferred;
            s_Deferred = new List<Behaviour>();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            var deferred = s_Deferred;
            s_Deferred = outer;
            foreach (var b in deferred)
                if (b.gameObject != null && b.gameObject.activeInHierarchy) b.OnActivated();
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!Running) { obj.DestroyNow(); return; }
            s_DestroyQueue.Add(obj);
        }
        internal static void DestroyLater(Object obj, float t) => s_DestroyLater.Add((obj, Time.time + t));
        static void FlushDestroyed()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in batch) o.DestroyNow();
            }
        }

        // Application.Quit: OnApplicationQuit on every behaviour, then every object is destroyed and PlayerPrefs saved.
        static void Shutdown()
        {
            foreach (var b in s_Live.ToArray())
                if (b is MonoBehaviour mb && !mb.m_Destroyed) mb.Message("OnApplicationQuit");
            Application.RaiseQuitting();
            foreach (var go in GameObject.Roots().ToArray()) go.DestroyNow();
            foreach (var so in AllScriptableObjects.ToArray()) so.DestroyNow();
            PlayerPrefs.Save();
            Running = false;
        }
    }

    public static class Time
    {
        static float s_Fixed = 0.02f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static double realtimeSinceStartupAsDouble => unscaledTime;
        public static float timeSinceLevelLoad => time - LevelLoadTime;
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get => s_Fixed; set => s_Fixed = Math.Max(0.0001f, value); }
        public static float fixedUnscaledDeltaTime => s_Fixed;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float smoothDeltaTime => deltaTime;
        public static float captureDeltaTime { get; set; }
        public static int captureFramerate { get => captureDeltaTime > 0f ? (int)Math.Round(1f / captureDeltaTime) : 0; set => captureDeltaTime = value > 0 ? 1f / value : 0f; }
        public static bool inFixedTimeStep { get; private set; }
        internal static float LevelLoadTime;
        static float s_SavedDelta;

        internal static void Advance(float frameLength)
        {
            float dt = captureDeltaTime > 0f ? captureDeltaTime : Math.Min(frameLength, maximumDeltaTime);
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void BeginFixed() { fixedTime += s_Fixed; s_SavedDelta = deltaTime; deltaTime = s_Fixed; inFixedTimeStep = true; }
        internal static void EndFixed() { deltaTime = s_SavedDelta; inFixedTimeStep = false; }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; set; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}
