// Stand-in for the engine's smaller services: web requests (no network here), crash-report metadata, profiler recorders, Graphics, GUI events and serialization callbacks.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    [Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

    // A GUI event; with no GUI here there is no current one.
    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; } = EventType.Ignore;
        public EventModifiers modifiers { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public bool shift => (modifiers & EventModifiers.Shift) != 0;
        public bool control => (modifiers & EventModifiers.Control) != 0;
        public bool alt => (modifiers & EventModifiers.Alt) != 0;
        public bool command => (modifiers & EventModifiers.Command) != 0;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type <= EventType.MouseDrag;
        public void Use() => type = EventType.Used;
    }

    public static class Graphics
    {
        public static RenderTexture activeColorBuffer => RenderTexture.active;
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public sealed class AssetBundleRequest : ResourceRequest
    {
        // A request for an asset that is already at hand: done at once.
        internal AssetBundleRequest(Object asset) { this.asset = asset; allAssets = asset != null ? new[] { asset } : Array.Empty<Object>(); Complete(); }
        public Object[] allAssets { get; }
    }

    public sealed class WWW
    {
        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e) => s == null ? null : System.Net.WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => s == null ? null : System.Net.WebUtility.UrlDecode(s);
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? "")));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public void AddBinaryData(string fieldName, byte[] contents) => m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => AddBinaryData(fieldName, contents);
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in m_Fields) { if (sb.Length > 0) sb.Append('&'); sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(Encoding.UTF8.GetString(f.Value))); }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        public bool isDone { get; internal set; }
        public string error { get; internal set; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public class UploadHandler : IDisposable { public byte[] data { get; protected set; } public string contentType { get; set; } public void Dispose() { } }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    // No network is reachable from here: every request ends, on the next frame, with a connection error.
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT";

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress => isDone ? 1f : 0f;
        public float uploadProgress => isDone ? 1f : 0f;
        public ulong downloadedBytes => 0;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData?.data ?? Array.Empty<byte>()) { contentType = "application/x-www-form-urlencoded" });
        public static UnityWebRequest Post(string uri, string postData) => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData ?? "")));
        public static string EscapeURL(string s) => WWW.EscapeURL(s);

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;
        public string GetRequestHeader(string name) => m_Headers.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => null;
        public Dictionary<string, string> GetResponseHeaders() => null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.m_Finish = Fail;
            if (Engine.Running) Engine.AtNextFrame(op.Complete); else op.Complete();
            return op;
        }
        void Fail()
        {
            result = Result.ConnectionError;
            error = "Cannot connect to destination host";
            responseCode = 0;
            isDone = true;
            if (downloadHandler != null) { downloadHandler.isDone = true; downloadHandler.error = error; }
        }
        public void Abort() { if (!isDone) { result = Result.ConnectionError; error = "Request aborted"; isDone = true; } }
        public void Dispose() { }
    }
}

namespace UnityEngine.CrashReportHandler
{
    public static class CrashReportHandler
    {
        static readonly Dictionary<string, string> s_Metadata = new Dictionary<string, string>();
        public static bool enableCaptureExceptions { get; set; } = true;
        public static uint logBufferSize { get; set; } = 10;
        public static string GetUserMetadata(string key) => s_Metadata.TryGetValue(key, out var v) ? v : null;
        public static void SetUserMetadata(string key, string value) { if (value == null) s_Metadata.Remove(key); else s_Metadata[key] = value; }
    }
}

namespace Unity.Profiling
{
    public readonly struct ProfilerCategory
    {
        readonly string m_Name;
        public ProfilerCategory(string categoryName) { m_Name = categoryName; }
        public string Name => m_Name;
        public static ProfilerCategory Render => new ProfilerCategory("Render");
        public static ProfilerCategory Scripts => new ProfilerCategory("Scripts");
        public static ProfilerCategory Memory => new ProfilerCategory("Memory");
        public static ProfilerCategory Audio => new ProfilerCategory("Audio");
        public static ProfilerCategory Video => new ProfilerCategory("Video");
        public static ProfilerCategory Internal => new ProfilerCategory("Internal");
        public override string ToString() => m_Name;
    }

    // Counters that the process itself can report (GC memory) give real values; engine counters read 0.
    public struct ProfilerRecorder : IDisposable
    {
        string m_Stat;
        bool m_Running;
        public static ProfilerRecorder StartNew(ProfilerCategory category, string statName, int capacity = 1) => new ProfilerRecorder { m_Stat = statName, m_Running = true };
        public bool Valid => m_Stat != null;
        public bool IsRunning => m_Running;
        public long CurrentValue => m_Stat == "GC Reserved Memory" || m_Stat == "GC Used Memory" ? GC.GetTotalMemory(false) : m_Stat == "Total Reserved Memory" || m_Stat == "Total Used Memory" || m_Stat == "System Used Memory" ? Environment.WorkingSet : 0;
        public double CurrentValueAsDouble => CurrentValue;
        public long LastValue => CurrentValue;
        public double LastValueAsDouble => CurrentValue;
        public int Count => m_Running ? 1 : 0;
        public void Start() => m_Running = true;
        public void Stop() => m_Running = false;
        public void Dispose() { m_Running = false; m_Stat = null; }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
