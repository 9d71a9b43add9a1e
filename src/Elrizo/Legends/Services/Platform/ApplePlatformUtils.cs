/*
 * Supplies platform helpers from three sources: the build number from the native kutils library,
 * the current Unix time worked out in managed code, and the UI scale and application identifier
 * read from the engine. Init, Update, Destroy, OpenAppInStore and RequestReview do nothing.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
    public class ApplePlatformUtils : IPlatformUtils
    {
        /// <summary>
        /// A different native library from the one the cloud and achievement services use.
        /// </summary>
        private const string LibName = "kutils-mac";

        [System.Runtime.InteropServices.DllImport(LibName, EntryPoint = "kutils_information_app_build_number")]
        private static extern string kutils_information_app_build_number();

        public void Init()
        {
        }

        public void Update()
        {
        }

        public void Destroy()
        {
        }

        public string BuildNumber()
        {
            return kutils_information_app_build_number();
        }

        public void OpenAppInStore()
        {
        }

        public void RequestReview()
        {
        }
        
        /// <summary>
        /// Subtracts the 1970-01-01 UTC epoch from the current UTC time, and the cast truncates the
        /// fractional seconds. For example, 90.9 seconds after the epoch gives 90.
        /// </summary>
        public long UnixEpochNowSeconds()
        {
            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan span = DateTime.UtcNow - epochStart;
            return (long)span.TotalSeconds;
        }

        public float UIScalerFactor()
        {
            // Falls back to 1 when there is no HUDScalerSettings instance.
            return HUDScalerSettings.Instance?.defaultResolutionMultiplier ?? 1f;
        }
        public string GetApplicationIdentifier()
        {
            return Application.identifier;
        }
    }
}
