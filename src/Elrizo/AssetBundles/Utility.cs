using UnityEngine;

namespace Elrizo.AssetBundles
{
    public static class Utility
    {
        /// <summary>
        /// The name of the folder that holds the bundles built for the running platform, e.g.
        /// "Windows", "OSX", "Linux", "iOS" or "tvOS"; the editor uses its host's folder.
        /// </summary>
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return "OSX";
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    return "Linux";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.tvOS:
                    return "tvOS";
                default:
                    return Application.platform.ToString();
            }
        }
    }
}
