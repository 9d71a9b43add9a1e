/*
 * Flashes a set of images with a warning colour when the frame time crosses a threshold of the
 * active profile. Monitor chooses a profile by name and turns checking on; TurnOff stops it. The
 * profile and the on flag are static, so they are shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Elrizo.Legends.Utils;
using UnityEngine.UI;
using System.Linq;

namespace Elrizo.Legends.Performance {

public class PerformanceWatcher : MonoSingleton<PerformanceWatcher>
{
	private static string profile = "editor";
	private static bool MonitorFrameSkips = false;

	[System.Serializable]
    public class DeltaThresholdConfig
    {
        public string name; 
		public List<DeltaThreshold> thresholds;
    }

	[System.Serializable]
    public struct DeltaThreshold 
    {
        public float deltaTime;
		public Color color;
    }

	[SerializeField]
	Canvas canvas;

	[SerializeField]
	List<DeltaThresholdConfig> thresholdConfigs;

	[SerializeField]
	private List<Image> flashImages;

	[SerializeField]
	private float tolerance;

	/// <summary>
	/// The flash canvas starts hidden and is shown only by Update.
	/// </summary>
	protected override void OnAwake() {
		base.OnAwake();
		canvas.enabled = false;

	}

	public List<string> Profiles => thresholdConfigs.Select(config=>config.name).ToList();
	
	public void Monitor(string profile) {
		PerformanceWatcher.profile = profile;
		MonitorFrameSkips = true;
	}
	
	public void TurnOff() {
		MonitorFrameSkips = false;
	}

    private void Update()
    {
		if (!MonitorFrameSkips)
			return;
		
        float deltaTime = Time.unscaledDeltaTime;
		//sometimes we are 0.0166 instead of 0.0166666, tiny differences of time that can make our measure flicking
		deltaTime -= tolerance;

		var currentConfig = thresholdConfigs.FirstOrDefault(config => config.name == profile);
		if (currentConfig == null)
			return;

		List<DeltaThreshold> thresholds = currentConfig.thresholds;

		DeltaThreshold? threshold = null;
		// Expects the thresholds in ascending deltaTime, and keeps the last one the adjusted frame
		// time reaches. For example, with thresholds 0.02 and 0.04 and an adjusted delta of 0.03,
		// the loop stops at 0.04 and 0.02's colour is used.
		for (int i = 0; i < thresholds.Count; i++)
		{
			DeltaThreshold thresholdAtI = thresholds[i];
			if (deltaTime < thresholdAtI.deltaTime)
				break;
			
			threshold = thresholdAtI;
		}

        // No threshold reached, or an empty list, hides the canvas.
        if (threshold != null)
        {
			var achievedThreshold = (DeltaThreshold) threshold;
			foreach (Image image in flashImages)
			{
				image.color = achievedThreshold.color;
			}
			
			canvas.enabled = true;
		} else
		{
			canvas.enabled = false;
		}
	}
}
}
