/*
 * Rescales the reference resolution of the listed CanvasScalers by the platform UI factor when the
 * component starts. On Steam builds a nonzero serialized scale overrides that factor, and a
 * serialized event fires after rescaling.
 */
using System.Collections.Generic;

using Elrizo.Legends.Builds;
using Elrizo.Legends.Services.Platform;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;



public class HUDScaler : MonoBehaviour
{
	
	[UnityEngine.SerializeField]
	private List<CanvasScaler>           scalerList = new List<CanvasScaler>();
	/// <summary>
	/// Original reference resolution of each scaler, so repeated passes scale the base value
	/// instead of compounding. Scalers dropped from the list get this value restored.
	/// </summary>
	private Dictionary<CanvasScaler, Vector2> dataDict   = new Dictionary<CanvasScaler, Vector2>();


	
	[UnityEngine.SerializeField]
	private UnityEvent SteamModifications;


	
	[UnityEngine.SerializeField]
	private float SteamCustomScale;

	
	
	
	
	
	private float lastScaleFactor = 1;

	private void UpdateScaler()
	{
		if (PlatformManager.Instance == null || PlatformManager.Instance.Utils == null)
			return;

		float scaleFactor = PlatformManager.Instance.Utils.UIScalerFactor();

		if (BuildFlavors.config.store.ToLowerInvariant().CompareTo("steam") == 0)
		{
			if (!Mathf.Approximately(SteamCustomScale, 0))
				scaleFactor = SteamCustomScale;
		}

		HashSet<CanvasScaler> sameGameObjs = new HashSet<CanvasScaler>(dataDict.Keys);
		sameGameObjs.ExceptWith(scalerList);

		// Skips the work when the factor matches the last one applied and the set of scalers is
		// unchanged.
		if (Mathf.Approximately(scaleFactor, lastScaleFactor) && dataDict.Count == scalerList.Count && sameGameObjs.Count == 0)
		{
			return;
		}

		lastScaleFactor = scaleFactor;

		
		
		HashSet<CanvasScaler> removeTheseObjs = new HashSet<CanvasScaler>(dataDict.Keys);
		removeTheseObjs.ExceptWith(scalerList);

		foreach (var removedScaler in removeTheseObjs)
		{
			removedScaler.referenceResolution = dataDict[removedScaler];
			dataDict.Remove(removedScaler);
		}


		foreach (CanvasScaler scaler in scalerList)
		{
			if (!dataDict.ContainsKey(scaler))
			{
				dataDict.Add(scaler, scaler.referenceResolution);
			}

			Vector2 baseResolution = dataDict[scaler];

			// A match value that rounds to 0 means width matching, so only x is scaled; e.g. a
			// 1920x1080 base with factor 1.25 becomes 2400x1080. Otherwise only y is scaled.
			if (Mathf.Round(scaler.matchWidthOrHeight) == 0)
				scaler.referenceResolution = Vector2.Scale(baseResolution, new Vector2(scaleFactor, 1));
			else
				scaler.referenceResolution = Vector2.Scale(baseResolution, new Vector2(1, scaleFactor));
		}

		if (BuildFlavors.config.store.ToLowerInvariant().CompareTo("steam") == 0 && SteamModifications != null)
			SteamModifications.Invoke();

		Canvas.ForceUpdateCanvases();
	}

	
	
	
	
	
	
	
	
	
	
	
	
	
    private void Start()
    {
		UpdateScaler();
	}

}
