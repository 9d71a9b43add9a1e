/// <summary>
/// Small helpers for debug panel scripts.
/// </summary>
public static class DebugPanelScriptSimple
{
    /// <summary>
    /// A button caption that shows a switch's state, e.g. "SILHOUETTE\nON".
    /// </summary>
    public static string GetOnOffText(string title, bool on)
    {
        return title + "\n" + (on ? "ON" : "OFF");
    }
}
