using TMPro;

/// <summary>
/// Lets a label be localized as label.SetLocalizableText(key) and label.SetFinalText(text); both
/// go through the label's LocalizationComponent when it has one.
/// </summary>
public static class LocalizationComponentExtensions
{
    public static void SetLocalizableText(this TextMeshProUGUI tmpLabel, string key, bool refreshStyle = false, object[] param = null)
    {
        LocalizationComponent.SetLocalizableText(tmpLabel, key, refreshStyle, param);
    }

    public static void SetFinalText(this TextMeshProUGUI tmpLabel, string text, bool refreshStyle = false)
    {
        LocalizationComponent.SetFinalText(tmpLabel, text, refreshStyle);
    }
}
