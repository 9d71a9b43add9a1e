using System;

using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public class DummyPlatformUtils : IPlatformUtils
	{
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
			return "0";
		}

		public void OpenAppInStore()
		{
			Debug.Log($"DummyPlatformUtils: OpenAppInStore");
		}

		public void RequestReview()
		{
			Debug.Log($"DummyPlatformUtils: RequestReview");
		}

		public long UnixEpochNowSeconds()
		{
			DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// The cast truncates any fractional second toward zero.
			return (long)(DateTime.UtcNow - epoch).TotalSeconds;
		}

		public float UIScalerFactor()
		{
			// Falls back to 1 when there is no HUDScalerSettings instance.
			return HUDScalerSettings.Instance?.defaultResolutionMultiplier ?? 1;
		}

		public string GetApplicationIdentifier()
		{
			return Application.identifier;
		}

    }
}
