namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// The kinds of platform service that PlatformManager can hold, one of each at most.
    /// </summary>
    public enum ServiceType
    {
        ACHIEVEMENTS,
        CLOUD_SAVE,
        CRASH_REPORT,
        DRM
    }
}
