/*
 * Hosts the platform manager inside Unity. Before the splash screen it creates and initializes the
 * manager, and after the first scene loads it makes sure one persistent host object exists. That
 * object's Update polls the manager once per second, and destroying it releases the platform
 * utilities.
 */
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
    public class PlatformManagerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Seconds of unscaled time between polls, so time scale or pause does not slow polling
        /// down.
        /// </summary>
        private static float pollingTime = 1f;
        private float lastTime;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSplashScreen)]
        public static void OnInitialize()
        {
            Debug.Log("PlatformManagerBehaviour: initializing platform services");
            PlatformManager.Instance.Init();
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void AfterSceneLoaded()
        {
            // Skips creation when a host object already exists, so only one poller runs.
            if (FindObjectOfType<PlatformManagerBehaviour>() == null)
            {
                Debug.Log("PlatformManagerBehaviour: adding object to scene");
                var go = Instantiate(new GameObject());
                go.name = "PlatformManagerBehaviour";
                go.AddComponent<PlatformManagerBehaviour>();
                // Kept across scene loads so polling does not stop when scenes change.
                DontDestroyOnLoad(go);
            }
        }

        private void Update()
        {
            // lastTime starts at 0, so the first poll happens once more than one second of
            // unscaled time has passed.
            if (Time.unscaledTime - lastTime > pollingTime)
            {
                lastTime = Time.unscaledTime;

                if (PlatformManager.IsInstanceValid) PlatformManager.Instance.Update();
            }
        }

        private void OnDestroy()
        {
            if (PlatformManager.IsInstanceValid)
                PlatformManager.Instance.Destroy();
        }
    }
}
