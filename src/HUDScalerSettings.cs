/*
 * Holds two resolution multipliers in a settings asset. The Instance property loads the asset
 * named HUDScalerSettings from Resources on first access and then caches it.
 */
using UnityEngine;

public class HUDScalerSettings : ScriptableObject
{
    public float defaultResolutionMultiplier = 1;
    public float steamResolutionMultiplier = 1;

    private static HUDScalerSettings _instance;

    public static HUDScalerSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<HUDScalerSettings>("HUDScalerSettings");
            }

            return _instance;
        }
    }
}
