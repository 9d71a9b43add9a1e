/*
 * Supplies per-language font settings: a default LocalizationFontConfig plus overrides matched by
 * the language enum's name. GetConfig builds a cache entry for every LanguageCode on first call,
 * falling back to the default for languages without an override and filling an override's missing
 * font or material from the default. GetMaterial makes and caches a copy of a source material
 * pointed at a new font's atlas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Inspector entry pairing a language name, compared with LanguageCode.ToString(), with the config
/// used for it.
/// </summary>
[Serializable]
public class LocalizationFontConfigOverride {
    public string language;
    public LocalizationFontConfig config;
}

[CreateAssetMenu(fileName = "LocalizationFontAsset", menuName = "Elrizo/Legends/LocalizationFontAsset")]
public class LocalizationFontAsset : ScriptableObject {
    /// <summary>
    /// Static, so materials are shared by every LocalizationFontAsset; keyed by font and source
    /// material together.
    /// </summary>
    private static Dictionary<Tuple<TMP_FontAsset, Material>, Material> fontMaterialCache = new Dictionary<Tuple<TMP_FontAsset, Material>, Material>();
    
    public LocalizationFontConfig localizationFontConfig;

    public List<LocalizationFontConfigOverride> overrides;

    /// <summary>
    /// Built once by LoadCache and not rebuilt, so edits to overrides after the first lookup are
    /// not picked up.
    /// </summary>
    private Dictionary<LocalizationManager.LanguageCode, LocalizationFontConfig> configCache;

    public LocalizationFontConfig GetConfig() {
        return GetConfig(LocalizationManager.instance.currLanguageCode);
    }
    
    public LocalizationFontConfig GetConfig(LocalizationManager.LanguageCode languageCode) {
        if (configCache == null) {
            LoadCache();
        }

        return configCache[languageCode];
    }
    
    public Material GetMaterial(TMP_FontAsset newFont, Material sourceMaterial) {
        var key = new Tuple<TMP_FontAsset, Material>(newFont, sourceMaterial);
        // A cached material that Unity has destroyed compares equal to null, so it is recreated.
        var newMaterial = fontMaterialCache.GetValueOrDefault(key, null);
        if(newMaterial == null) {
            newMaterial = new Material(sourceMaterial);
            newMaterial.mainTexture = newFont.atlasTexture;
            fontMaterialCache[key]  = newMaterial;
        }

        return newMaterial;
    }

    private void LoadCache() {
        configCache = new Dictionary<LocalizationManager.LanguageCode, LocalizationFontConfig>();

        foreach (var languageCode in Enum.GetValues(typeof(LocalizationManager.LanguageCode)).Cast<LocalizationManager.LanguageCode>()) {
            // Matching is by exact, case-sensitive name; if two overrides name the same language
            // the first wins.
            var languageOverride = overrides.FirstOrDefault((o => o.language == languageCode.ToString()));
            if (languageOverride != null) {
                var config = languageOverride.config;

                if (config.font == null) {
                    config.font = localizationFontConfig.font;
                }

                if (config.fontMaterialPreset == null) {
                    // A missing material is made from the default preset with the override font's
                    // atlas as texture, e.g. an override giving only a font gets the default
                    // material on that font.
                    config.fontMaterialPreset = GetMaterial(config.font, localizationFontConfig.fontMaterialPreset);
                }

                configCache[languageCode] = config;
            } else {
                configCache[languageCode] = localizationFontConfig;
            }
        }
    }
}
