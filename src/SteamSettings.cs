/*
 * Supplies Steam app and depot IDs from a settings asset loaded from Resources. It picks demo or
 * full values by build flavor and lets callers override the full-version IDs at runtime.
 */
using System;
using Elrizo.Legends.Builds;
using UnityEngine;

// Override Steam settings and resources to be able to use the game in testing and other builds.
public class SteamSettings : ScriptableObject {

    [Header("Full Version Settings")]
    [SerializeField] uint fullAppID;
    [SerializeField] uint fullDepotIDWin;
    [SerializeField] uint fullDepotIDMacOS;

    [Header("Demo Version Settings")]
    [SerializeField] uint demoAppID;
    [SerializeField] uint demoDepotIDWin;
    [SerializeField] uint demoDepotIDMacOS;

    [Header("Other settings")]
    [SerializeField] string applicationIdentifierFallback;

    public uint AppID {
        // AppID and DepotId choose on every read, so they follow BuildFlavors at the moment of
        // reading. DepotId only ever returns a Windows depot.
        get { return BuildFlavors.config.IsDemo() ? demoAppID : fullAppID; }
    }

    public uint DepotId {
        get { return BuildFlavors.config.IsDemo() ? demoDepotIDWin : fullDepotIDWin; }
    }

    public uint FullAppId {
        get { return fullAppID; }
    }

    public string ApplicationIdentifierFallback {
        get { return applicationIdentifierFallback; }
        set { applicationIdentifierFallback = value; }
    }

    private static SteamSettings instance;

    /// <summary>
    /// Caches the loaded asset, so every reader gets the same instance and sees changes made by
    /// Override.
    /// </summary>
    public static SteamSettings Load() {
        if (instance == null) {
            instance = Resources.Load<SteamSettings>("SteamSettings");
        }

        return instance;
    }

    public static void Override(uint fullAppId, uint fullDepotId) {
        var settings = Load();

        // Zero means keep the current value: Override(0, 5) replaces only the full version's
        // Windows depot.
        if (fullAppId > 0) {
            settings.fullAppID = fullAppId;
        }
        if (fullDepotId > 0) {
            settings.fullDepotIDWin = fullDepotId;
        }
    }
}
