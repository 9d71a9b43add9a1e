using System.IO;
using UnityEngine;

namespace Elrizo.Legends.Utils
{
    public static class ScreenshotHelper
    {
        /// <summary>
        /// Saves the next frame as Screenshots/&lt;name&gt;.png under the persistent data folder,
        /// which is made when missing; a shot of the same name replaces the older one.
        /// </summary>
        public static void TakeScreenshot(string name)
        {
            string folder = Path.Combine(Application.persistentDataPath, "Screenshots");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name + ".png");
            ScreenCapture.CaptureScreenshot(path);
            Debug.Log("Screenshot: " + path);
        }
    }
}
