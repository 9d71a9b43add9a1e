/*
 * Builds asset names from fixed prefixes plus ids and loads them through AssetBundleManager.
 * Sprites come from the IMAGES bundle and prefabs from the "scenario" bundle. Hero portraits take
 * a separate path: a PNG in the mod portraits folder comes first, then the bundle sprite, then a
 * DEFAULT PNG from that same folder.
 */
using System;
using System.Linq;
using System.IO;

using Elrizo.Localization;
using UnityEngine;
using Elrizo;
using Elrizo.Legends;
using Elrizo.AssetBundles;

public class DataHelper
{
    public static Sprite LoadSkillIcon(string icon)
    {
        // The icon id is appended directly, so "abc" loads "skill_icon_abc".
        return AssetBundleManager.LoadAsset<Sprite>(AssetBundleIds.IMAGES, "skill_icon_" + icon);
    }

    public static Sprite LoadAchievementIcon(string achievement)
    {
        return AssetBundleManager.LoadAsset<Sprite>(AssetBundleIds.IMAGES, "achievement_icon_" + achievement);
    }

    public static Sprite LoadVictoryHeroImage(string map, string heroId)
    {
        // No separator goes between prefix and map, so map "M1" and hero "H2" give
        // "VictoryScreenM1_H2".
        return AssetBundleManager.LoadAsset<Sprite>(AssetBundleIds.IMAGES, "VictoryScreen" + map + "_" + heroId);
    }

    public static Sprite LoadMiniPortrait(string heroId)
    {
        // MINI names the mod file suffix, and the vanilla prefix takes the hero id appended with
        // no separator, giving "Asst_MiniPortraitH2".
        return LoadModdedPortrait(heroId, "MINI", "Asst_MiniPortrait");
    }

    public static Sprite LoadBigPortrait(string heroId)
    {
        return LoadModdedPortrait(heroId, "BIG", "Asst_BigPortrait");
    }

    public static Sprite LoadHeroBanner(string heroId)
    {
        // This prefix already ends in an underscore, giving "Asst_Banner_H2".
        return LoadModdedPortrait(heroId, "BANNER", "Asst_Banner_");
    }

    public static GameObject LoadComicPrefab(string prefabName)
    {
        // Comic, notification, FX mega and projectile loaders take the full prefab name with no
        // prefix.
        return AssetBundleManager.LoadAsset<GameObject>("scenario", prefabName);
    }

    public static GameObject LoadCreditPrefab()
    {
        return AssetBundleManager.LoadAsset<GameObject>("scenario", "CreditsScreen");
    }

    public static GameObject LoadNotificationPrefab(string prefabName)
    {
        return AssetBundleManager.LoadAsset<GameObject>("scenario", prefabName);
    }

    public static GameObject LoadDifficultySelectionPopup()
    {
        return AssetBundleManager.LoadAsset<GameObject>("scenario", "DifficultySelectionPopup");
    }

    public static GameObject LoadProgressionHelpPopup()
    {
        return AssetBundleManager.LoadAsset<GameObject>("scenario", "ProgressionHelpPopup");
    }

    public static GameObject LoadArenaHelpPopup()
    {
        return AssetBundleManager.LoadAsset<GameObject>("scenario", "ArenaHelpPopup");
    }

    public static Sprite LoadMapPreview(string adventureId)
    {
        return AssetBundleManager.LoadAsset<Sprite>(AssetBundleIds.IMAGES, "Asst_MapPreview_" + adventureId);
    }

    public static Sprite LoadMapUnlock(string adventureId)
    {
        return AssetBundleManager.LoadAsset<Sprite>(AssetBundleIds.IMAGES, "Asst_SlotAdventure_" + adventureId);
    }

    public static Sprite LoadMapSlot(string adventureId)
    {
        return AssetBundleManager.LoadAsset<Sprite>(AssetBundleIds.IMAGES, "Asst_SlotAdventure_" + adventureId);
    }

    public static GameObject LoadFXMega(string prefabName)
    {
        return AssetBundleManager.LoadAsset<GameObject>("scenario", prefabName);
    }

    /// <summary>
    /// Every FX mega prefab of the scenario bundle, as named one per line by its "FXMegaList" text
    /// asset; blank lines are skipped.
    /// </summary>
    public static System.Collections.Generic.List<GameObject> LoadAllFXMegaList()
    {
        var list = AssetBundleManager.LoadAsset<TextAsset>("scenario", "FXMegaList");
        // Trim also strips a trailing carriage return, so the list loads the same with Windows
        // line endings.
        return list.text.Split('\n')
            .Select(line => line.Trim())
            .Where(line => line.Length > 0)
            .Select(LoadFXMega)
            .ToList();
    }

    public static GameObject LoadProjectile(string prefabName)
    {
        return AssetBundleManager.LoadAsset<GameObject>("scenario", prefabName);
    }

    public static GameObject LoadDustRunFX()
    {
        return AssetBundleManager.LoadAsset<GameObject>("scenario", "DustRun");
    }

    public static Sprite LoadLocalizedCombatVictoryDefeat(bool won, LocalizationManager.LanguageCode languageCode)
    {
        string victoryOrDefeat = won ? "Victory" : "Defeat";

        // The enum name is lowercased, so AR with won true gives
        // "Asst_LocalizedVictoryCombat_Victory_ar".
        string languageCodeString = languageCode.ToString().ToLowerInvariant();

        return AssetBundleManager.LoadAsset<UnityEngine.Sprite>(AssetBundleIds.IMAGES, "Asst_LocalizedVictoryCombat_" + victoryOrDefeat + "_" + languageCodeString);
    }

    public static Sprite LoadLocalizedVictoryScreenVictoryDefeat(bool won, LocalizationManager.LanguageCode languageCode)
    {
        string victoryOrDefeat = won ? "Victory" : "Defeat";

        string languageCodeString = languageCode.ToString().ToLowerInvariant();

        return AssetBundleManager.LoadAsset<UnityEngine.Sprite>(AssetBundleIds.IMAGES, "Asst_LocalizedVictoryScreen_" + victoryOrDefeat + "_" + languageCodeString);
    }

    public static Sprite LoadLocalizedGenericSprite(string prefix, LocalizationManager.LanguageCode languageCode)
    {
        string languageCodeString = languageCode.ToString().ToLowerInvariant();
        // The prefix is joined to the code with an underscore, so "Title" and AR give "Title_ar".
        return AssetBundleManager.LoadAsset<UnityEngine.Sprite>(AssetBundleIds.IMAGES, prefix + "_" + languageCodeString);
    }

    public static Sprite LoadAdventureSummaryIcon(string name)
    {
        return AssetBundleManager.LoadAsset<UnityEngine.Sprite>(AssetBundleIds.IMAGES, "Asst_VictoryScreenIcon_" + name);
    }

    public static Sprite LoadDiversifierIcon(string id)
    {
        return AssetBundleManager.LoadAsset<Sprite>(AssetBundleIds.IMAGES, "arena_diversifier_icon_" + id);
    }

    private static Sprite LoadModdedPortrait(string heroId, string portraitType, string vanillaAssetName)
    {
        // Hero "H2" with type MINI resolves to H2/H2_MINI.png inside the mod portraits folder.
        string portraitFile = Path.Combine(ModManager.GetPortraitsPath(), heroId, heroId + "_" + portraitType + ".png");
        Sprite sprite;

        // Try to find and load custom portrait
        if (File.Exists(portraitFile))
        {
            var fileData = File.ReadAllBytes(portraitFile);
            // The 2x2 size is only a start, since LoadImage resizes the texture to the PNG's own
            // dimensions. The texture has no mipmaps and uses linear color.
            var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false, true);
            tex.LoadImage(fileData);

            // The sprite covers the whole texture with a centred pivot.
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height),
                new Vector2(0.5f, 0.5f));
        }

        // If no custom found, load one from the asset bundle
        sprite = AssetBundleManager.LoadAsset<Sprite>(AssetBundleIds.IMAGES, vanillaAssetName + heroId);

        // A null means the bundle has no sprite for this hero, so the DEFAULT_<TYPE>.png in the
        // DEFAULT folder is used.
        if (sprite == null)
        {
            // Load default
            portraitFile = Path.Combine(ModManager.GetPortraitsPath(), "DEFAULT", "DEFAULT_" + portraitType + ".png");

            var fileData = File.ReadAllBytes(portraitFile);
            var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false, true);
            tex.LoadImage(fileData);

            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height),
                new Vector2(0.5f, 0.5f));
        }

        return sprite;
    }
}
