using System.Collections;
using UnityEngine;

namespace Elrizo.Legends.Services.UserReports
{
    /// <summary>
    /// Takes the screenshot that goes with a user report: run ScreenshotCaptureCo as a coroutine,
    /// then read the PNG bytes from ScreenshotData.
    /// </summary>
    public static class BugReportScreenshotUtil
    {
        public static byte[] ScreenshotData { get; private set; }

        /// <summary>
        /// Waits for the end of the frame, so the picture is complete, and keeps it as PNG.
        /// </summary>
        public static IEnumerator ScreenshotCaptureCo()
        {
            yield return new WaitForEndOfFrame();

            var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            texture.Apply();
            ScreenshotData = texture.EncodeToPNG();
            Object.Destroy(texture);
        }
    }
}
