/*
 * Puts the generic platform utilities on top of Steam. Lifecycle calls are passed to SteamManager,
 * and each Steam-backed query falls back to a local value when Steam is not initialized.
 */
using System;
using Elrizo.Legends.Utils;
using Steamworks;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public class SteamPlatformUtils : IPlatformUtils
	{
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public void Init()
		{
			SteamManager.Init();
		}

		public void Update()
		{
			SteamManager.Update();
		}

		public void Destroy()
		{
			SteamManager.Destroy();
		}

		public string BuildNumber()
		{
			// Reports "0" when Steam is not initialized.
			return SteamManager.Initialized ? SteamApps.GetAppBuildId().ToString() : "0";
		}

		public void OpenAppInStore()
		{
			if (SteamManager.Initialized)
			{
				AppId_t appId = SteamUtils.GetAppID();
				// The store page opened is the settings' FullAppId when settings load, otherwise
				// the running app's id.
				SteamSettings settings = SteamSettings.Load();
				if (settings != null)
				{
					appId = (AppId_t)settings.FullAppId;
				}
				else
				{
					Debug.LogError("Can't find SteamSettings. Defaulting the running app AppId.");
				}

				SteamFriends.ActivateGameOverlayToStore((AppId_t)appId, EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
			}
		}

		public void RequestReview()
		{
			//no review process in steam
		}

		public static bool IsSteamRunningOnSteamDeck()
		{
			return SteamManager.Initialized && SteamUtils.IsSteamRunningOnSteamDeck();
		}

		/// <summary>
		/// Uses Steam's server clock when available and the local UTC clock otherwise, so the two
		/// sources can differ.
		/// </summary>
		public long UnixEpochNowSeconds()
		{
			if (SteamManager.Initialized)
			{
				return SteamUtils.GetServerRealTime();
			}
			else
			{
				return (Int64)((DateTime.UtcNow - Epoch).TotalSeconds);
			}
		}

		public float UIScalerFactor()
		{
			// Falls back to 1.0 when no scaler settings instance exists.
			return HUDScalerSettings.Instance?.steamResolutionMultiplier ?? 1.0f;
		}

		public string GetApplicationIdentifier()
		{
			// The settings fallback is used only when the identifier is null or empty. If settings
			// are missing too, the empty value is returned.
			var applicationIdentifier = Application.identifier;
			if (String.IsNullOrEmpty(applicationIdentifier))
			{
				SteamSettings settings = SteamSettings.Load();
				if (settings != null)
				{
					applicationIdentifier = settings.ApplicationIdentifierFallback;
				}
			}

			return applicationIdentifier;
		}

	}
}
