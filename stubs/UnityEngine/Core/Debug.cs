// Stand-in for the engine's Debug and Application: console logging with logMessageReceived, and the player's facts and paths.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum StackTraceLogType { None, ScriptOnly, Full }

    public static class Debug
    {
        public static bool isDebugBuild => true;

        internal static void Write(LogType type, string message, Object context)
        {
            var stack = type == LogType.Log ? "" : Environment.StackTrace;
            var writer = type == LogType.Log ? Console.Out : Console.Error;
            writer.WriteLine(type == LogType.Log ? message : $"{type}: {message}");
            Application.Raise(message, stack, type);
        }

        public static void Log(object message) => Write(LogType.Log, Str(message), null);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), null);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogError(object message) => Write(LogType.Error, Str(message), null);
        public static void LogError(object message, Object context) => Write(LogType.Error, Str(message), context);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            Console.Error.WriteLine(exception);
            Application.Raise($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);
        }
        public static void Break() { }

        static string Str(object message) => message == null ? "Null" : message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
        Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        PortuguesePortugal = 44
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static readonly CultureInfo s_StartCulture = CultureInfo.CurrentUICulture;
        static string s_Persistent;

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool IsPlaying(Object obj) => true;
        public static int targetFrameRate { get; set; } = -1;
        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = "Legends";
        public static string identifier { get; set; } = "com.DefaultCompany.Legends";
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = s_StartCulture;
                if (c.Name == "pt-PT") return SystemLanguage.PortuguesePortugal;
                while (!c.IsNeutralCulture && !Equals(c, CultureInfo.InvariantCulture)) c = c.Parent;
                return Enum.TryParse<SystemLanguage>(c.EnglishName, out var l) ? l : c.TwoLetterISOLanguageName == "zh" ? SystemLanguage.Chinese : SystemLanguage.Unknown;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                // The entry's folder, when given, is read on every call, so setting it later still counts.
                if (Engine.PersistentDataPath != null)
                {
                    Directory.CreateDirectory(Engine.PersistentDataPath);
                    return Engine.PersistentDataPath;
                }
                if (s_Persistent == null)
                {
                    s_Persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName);
                    Directory.CreateDirectory(s_Persistent);
                }
                return s_Persistent;
            }
        }
        public static string temporaryCachePath { get { var p = Path.Combine(Path.GetTempPath(), companyName, productName); Directory.CreateDirectory(p); return p; } }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            Engine.QuitRequested = true;
            Engine.ExitCode = exitCode;
        }
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }

        internal static void Raise(string condition, string stack, LogType type)
        {
            logMessageReceived?.Invoke(condition, stack, type);
        }
    }
}
