/*
 * Keeps a TextMeshProUGUI label's text and font in step with the current or forced language. Text
 * comes in either as a key (SetLocalizableText, which remembers key and parameters) or as finished
 * text (SetFinalText, which forgets them). Both paths end in ApplyText, which shapes and reverses
 * Arabic lines and flips alignment. RefreshLocalization reapplies the per-language font from
 * LocalizationFontAsset and, when a key is remembered, localizes it again. The static helpers
 * route calls through the component when the label has one, and ConsolidateFontSizes gives a group
 * of labels one shared size.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using TMPro;
using Elrizo.Localization;
using System;
using System.Linq;
using RTLTMPro;
using UnityEngine;

public class LocalizationComponent : MonoBehaviour {
    /// <summary>
    /// When true, final text is tinted orange and localized text red through rich-text color tags,
    /// so the two sources can be told apart on screen.
    /// </summary>
    public static bool DEBUG = false;
    public LocalizationFontAsset localizationFontAsset;
    public string localizationKey;

    private TextMeshProUGUI _tmpLabel;
    
    /// <summary>
    /// Key that RefreshLocalization localizes again; null means the label holds final text and a
    /// refresh only restyles it.
    /// </summary>
    private string dynamicLocalizationKey;
    private object[] dynamicParameters;
    /// <summary>
    /// When set, replaces the manager's current language both for choosing the font config and for
    /// deciding right-to-left handling.
    /// </summary>
    [NonSerialized] public LocalizationManager.LanguageCode? forcedLanguage = null;
    /// <summary>
    /// Records that UpdateAlignment turned a Left alignment into Right, so only that change is
    /// undone when the language stops being right-to-left.
    /// </summary>
    private bool wasFlippedForRTL = false;
    
    const bool FIXARABICSIZE = false;
    /// <summary>
    /// Size range captured once by TMPLabel before RefreshStyle can change it; ConsolidateFontSizes
    /// restores it.
    /// </summary>
    [NonSerialized] public float minFontSize;
    [NonSerialized] public float maxFontSize;

    private static bool AUTO_ADJUST_SIZE = true;
    
    private void Awake() {
        // Fetches the label early so the authored size range is captured before any caller's
        // RefreshStyle switches auto-sizing on.
        TMPLabel();
    }
    
    public void Start() {
        // A non-blank inspector key replaces any key set by code before Start; a blank one keeps
        // it, so text set earlier survives.
        if (!string.IsNullOrWhiteSpace(localizationKey)) {
            dynamicLocalizationKey = localizationKey;
        }

        RefreshLocalization();
    }

    public void SetFinalText(string text) {
        // Clearing the key and parameters stops a later RefreshLocalization from overwriting this
        // text with a localized string.
        dynamicLocalizationKey = null;
        dynamicParameters = null;
        if (DEBUG) {
            text = $"<color=orange>{text}</color>";
        }
        ApplyText(text);
    }
    
    /*
     * Note: Make sure you are not localizing the text multiple times
     */
    public void SetLocalizableText(string key, object[] param = null)
    {
        // Kept so RefreshLocalization can rebuild the string with the same parameters after a
        // language change.
        dynamicLocalizationKey = key;
        dynamicParameters = param;
        
        // A null parameter array picks the parameterless LocalizeString overload.
        var localizedString = dynamicParameters == null ?
            LocalizationManager.instance.LocalizeString(key) :
            LocalizationManager.instance.LocalizeString(key, param);

        if (DEBUG) {
            localizedString = $"<color=red>{localizedString}</color>";
        }
        
        ApplyText(localizedString);
    }

    private void ApplyText(string text) {
        var label = TMPLabel();
        
        // Only Arabic counts as right-to-left; the forced language, when set, wins over the
        // manager's current one.
        var isRightToLeft = (forcedLanguage ?? LocalizationManager.instance.currLanguageCode) == LocalizationManager.LanguageCode.AR;

        if (isRightToLeft) {
            // Each line is shaped and reversed on its own and then rejoined with "\n" as
            // separator; reversing the whole text would also reverse the line order, putting the
            // last line first.
            text = text.Split('\n').Select(s => {
                FastStringBuilder stringBuilder = new FastStringBuilder(s.Length);

                // FixRTL writes the shaped line into the builder, which is then reversed before
                // being read out.
                RTLSupport.FixRTL(s, stringBuilder);

                stringBuilder.Reverse();

                return stringBuilder.ToString();

            }).ToStringArray("\n");
        }

        // Alignment is updated on every call, so switching language back and forth keeps the flips
        // paired.
        UpdateAlignment(label, isRightToLeft);

        label.isRightToLeftText = isRightToLeft;

        label.text = text;
    }

    /// <summary>
    /// Only Left and Right are swapped: a Left label becomes Right under Arabic and returns to Left
    /// afterwards, while a label authored as Right or Center stays as it is in both directions.
    /// </summary>
    private void UpdateAlignment(TextMeshProUGUI label, bool isRTL) {
        if (isRTL)
        {
            if (wasFlippedForRTL == false)
            {
                if (label.horizontalAlignment == HorizontalAlignmentOptions.Left)
                {
                    wasFlippedForRTL = true;
                    label.horizontalAlignment = HorizontalAlignmentOptions.Right;
                }
            }
        }
        else
        {
            if (wasFlippedForRTL == true)
            {
                wasFlippedForRTL = false;
                // If the alignment was changed elsewhere while flipped, the flag is still cleared
                // but that alignment is kept.
                if (label.horizontalAlignment == HorizontalAlignmentOptions.Right)
                {
                    label.horizontalAlignment = HorizontalAlignmentOptions.Left;
                }
            }
        }
    }
    
    public TextMeshProUGUI TMPLabel() {
        // Looks up the label once; the captured range is the inspector min and max when
        // auto-sizing is on, or 0 up to the fixed size otherwise, e.g. a fixed 36 gives 0 to 36.
        if (_tmpLabel == null) {
            _tmpLabel = GetComponent<TextMeshProUGUI>();
            if (_tmpLabel.enableAutoSizing) {
                minFontSize = _tmpLabel.fontSizeMin;
                maxFontSize = _tmpLabel.fontSizeMax;
            } else {
                minFontSize = 0;
                maxFontSize = _tmpLabel.fontSize;
            }
        }
        return _tmpLabel;
    }
    
    /// <summary>
    /// Goes through the component when present so its stored key is cleared and right-to-left
    /// handling applies; a label without one just gets the raw text, and refreshStyle is then
    /// ignored.
    /// </summary>
    public static void SetFinalText(TextMeshProUGUI tmpLabel, string text, bool refreshStyle = false) {
        var comp = LocaForTMP(tmpLabel);
        if (comp == null) {
            tmpLabel.text = text;
            return;
        }
        comp.SetFinalText(text);
        if (refreshStyle) {
            comp.RefreshStyle();
        }
    }

    public static void SetLocalizableText(TextMeshProUGUI tmpLabel, string key, bool refreshStyle = false, object[] param=null)
    {
        var comp = LocaForTMP(tmpLabel);
        // Without a component the text is localized once and no key is stored, so a later language
        // change leaves this label unchanged.
        if (comp == null) {
            tmpLabel.text = param == null ?
                LocalizationManager.instance.LocalizeString(key) :
                LocalizationManager.instance.LocalizeString(key, param);
            return;
        }

        comp.SetLocalizableText(key, param);
        if (refreshStyle) {
            comp.RefreshStyle();
        }
    }

    private static LocalizationComponent LocaForTMP(TextMeshProUGUI tmpLabel) {
        return tmpLabel.GetComponent<LocalizationComponent>();
    }

    public void RefreshLocalization()
    {
        // Style goes first so the font for the new language is in place before the text is
        // applied.
        RefreshStyle();

        // With no stored key the current text is kept as is, including any earlier right-to-left
        // shaping.
        if (dynamicLocalizationKey != null) {
            SetLocalizableText(dynamicLocalizationKey, dynamicParameters);
        } 
    }

    public void RefreshStyle() {
        var language = forcedLanguage ?? LocalizationManager.instance.currLanguageCode;
        RefreshStyle(language);
    }

    private void RefreshStyle(LocalizationManager.LanguageCode langCode) {

        var tLabel = TMPLabel();
        
        // GetConfig fills its per-language cache on first use, so every LanguageCode value has an
        // entry.
        var config = localizationFontAsset.GetConfig(langCode);

        tLabel.font = config.font;

        // The material is shared, so the atlas values written below affect every label using it.
        tLabel.fontSharedMaterial = config.fontMaterialPreset;
        
        // Fix width compiling bug
        tLabel.fontSharedMaterial.SetFloat(ShaderUtilities.ID_TextureWidth, tLabel.font.atlasWidth);
        tLabel.fontSharedMaterial.SetFloat(ShaderUtilities.ID_TextureHeight, tLabel.font.atlasHeight);
        // Gradient scale is atlas padding plus one, e.g. padding 5 gives 6.
        tLabel.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GradientScale, tLabel.font.atlasPadding + 1);

        // Turns a fixed-size label into an auto-sized one capped at its authored size, so longer
        // translations shrink but never grow; once auto-sizing is on this no longer runs.
        if (AUTO_ADJUST_SIZE && !tLabel.enableAutoSizing) {
            tLabel.fontSizeMax = tLabel.fontSize;
            tLabel.fontSizeMin = 0;
            tLabel.enableAutoSizing = true;
        }
    }

    /// <summary>
    /// Two passes: each label auto-sizes within its captured range and ForceMeshUpdate makes
    /// fontSize reflect the result at once, then every label is pinned to the smallest of those
    /// sizes, e.g. 24, 18 and 20 all become 18. An empty list makes Min throw
    /// InvalidOperationException.
    /// </summary>
    public static void ConsolidateFontSizes(List<LocalizationComponent> localizationComponents) {
        foreach (var component in localizationComponents) {
            var tMpLabel = component.TMPLabel();
            tMpLabel.fontSizeMax = component.maxFontSize;
            tMpLabel.fontSizeMin = component.minFontSize;
            tMpLabel.enableAutoSizing = true;
            tMpLabel.ForceMeshUpdate();
        }

        var minFontSize = localizationComponents.Min(component => component.TMPLabel().fontSize);

        foreach (var component in localizationComponents) {
            var tMpLabel = component.TMPLabel();
            tMpLabel.fontSizeMin = minFontSize;
            tMpLabel.fontSizeMax = minFontSize;
            tMpLabel.fontSize = minFontSize;
            tMpLabel.ForceMeshUpdate();
        }
    }
}
