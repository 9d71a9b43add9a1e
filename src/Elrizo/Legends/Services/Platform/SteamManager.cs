/*
 * Wraps the Steamworks API lifecycle in static state: a single initialization, callback pumping
 * and shutdown. Steam call results and callbacks used elsewhere are only dispatched when Update
 * runs SteamAPI.RunCallbacks.
 */
using System;
using System.Text;
using Steamworks;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public class SteamManager
	{
		protected static bool initializedAtLeastOnce = false;
		protected static bool initialized = false;
        public static bool Initialized { get { return initialized; } }

		/// <summary>
		/// Stored in a static field so the delegate passed to native code stays referenced.
		/// </summary>
		static SteamAPIWarningMessageHook_t steamAPIWarningMessageHook;
        
		/// <summary>
		/// Marked for AOT builds so native code can call this static method.
		/// </summary>
		[AOT.MonoPInvokeCallbackAttribute(typeof(SteamAPIWarningMessageHook_t))]
		protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
        {
            Debug.LogWarning(pchDebugText);
        }

        public static void Init()
        {

            // The flag is set only after a successful init, so a failed init can be retried while
            // a second successful one throws.
            if (initializedAtLeastOnce)
            {
                throw new Exception("SteamAPI already initialized.");
            }

			try
			{
				SteamSettings settings = SteamSettings.Load();
				// A missing settings asset or an invalid app id leaves the API uninitialized
				// without quitting.
				if (settings == null || settings.AppID == AppId_t.Invalid.m_AppId)
				{
					Debug.LogError("SteamSettings appID not found or ivalid");
					return;
				}

				// True means Steam will relaunch the game itself, so this process quits.
				if (SteamAPI.RestartAppIfNecessary((AppId_t)settings.AppID))
				{
					Application.Quit();
					return;
				}
			}
			catch (DllNotFoundException e)
			{

				Debug.LogError("Error loading SteamWorks.NET dll:" + e);
				Application.Quit();
				return;
			}

			initialized = SteamAPI.Init();
			if (!initialized)
			{
                Debug.LogError("SteamAPI_Init() failed.");
                return;
			}

            if (steamAPIWarningMessageHook == null) {
                steamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
                SteamClient.SetWarningMessageHook(steamAPIWarningMessageHook);
            }

			initializedAtLeastOnce = true;
        }

		public static void Destroy() {
			if (!initialized) {
				return;
			}

			SteamAPI.Shutdown();
		}

		public static void Update() {
			if (!initialized) {
				return;
			}
			
			SteamAPI.RunCallbacks();
		}
	}
}
