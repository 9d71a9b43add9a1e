namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// The screen corner where the platform's achievements access point is shown.
    /// </summary>
    public enum AccessPointLocation
    {
        BottomTrailing
    }
}
