// Stand-in for the engine's immediate-mode GUI, gizmos, device facts, quality settings, cursor, displays and screen capture: values held, nothing drawn, no control is ever clicked.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>
        /// These values are fixed, so every run reports a desktop device and a texture limit of
        /// 16384, whatever the machine.
        /// </summary>
        public static DeviceType deviceType => DeviceType.Desktop;
        public static int maxTextureSize => 16384;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public string name { get; set; } = "";
    }
    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
    }
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static GUISkin skin { get; set; } = ScriptableObject.CreateInstance<GUISkin>();
        public static Color contentColor { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static bool Button(Rect position, string text) => false;
        public static string TextArea(Rect position, string text) => text;
        public static void DragWindow() { }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        /// <summary>
        /// The window function is never called, so nothing inside the window runs, and the
        /// rectangle is returned as given. Unity calls the function to lay out the window's
        /// contents.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => screenRect;
    }
}

namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public class Display
    {
        /// <summary>
        /// Only one display is ever listed, and it is sized from the current resolution.
        /// </summary>
        public static Display[] displays { get; } = { new Display() };
        public int systemWidth => Screen.currentResolution.width;
        public int systemHeight => Screen.currentResolution.height;
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class GUIUtility
    {
        // GUI space is screen space here: the GUI matrix maps a GUI point to the screen.
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) => GUI.matrix.MultiplyPoint3x4(guiPoint);
    }

    public static class ScreenCapture
    {
        // Nothing is drawn, so the capture is the blank screen, written as a PNG of the screen's size times superSize.
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var tex = CaptureScreenshotAsTexture(superSize);
            var dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filename));
            System.IO.Directory.CreateDirectory(dir);
            // The file is written at once, while Unity writes it after the frame has been
            // rendered.
            System.IO.File.WriteAllBytes(filename, tex.EncodeToPNG());
        }
        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            int s = Math.Max(1, superSize);
            var tex = new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGBA32, false);
            var black = new Color[tex.width * tex.height];
            Array.Fill(black, Color.black);
            tex.SetPixels(black);
            return tex;
        }
    }
}
