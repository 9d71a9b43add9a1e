using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Elrizo.AssetBundles;
using Elrizo.Legends;
using Elrizo.Legends.View.Achievements;
using Elrizo.Legends.View.Screens.Transition;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.View.Metagame.Screens.UnlockReward;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using static Elrizo.Legends.View.Metagame.Screens.Logic.HeroRosterConfig;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Starts the hub scene: shows new unlocks, grants catch-up achievements, saves only when something
/// changed, and after a win asks for a review; it also starts adventures.
/// </summary>
public class FullMetagameSessionData : MonoBehaviour
{
    public FadeScreen fadeScreenPrefab;

    public enum PartyUnitSelecting
    {
        None,
        LeftCompanion,
        Legend,
        RightCompanion
    }

    public PartyUnitSelecting unitSelecting = PartyUnitSelecting.None;

    private const string MANY_HEROES_UNLOCK_ACHIEVEMENT_NAME = "many_heroes_unlocked";
    private const string WASTELAND_MULTIPLE_LEGENDS_ACHIEVEMENT_NAME = "wasteland_multiple_legends";

    private AchievementNotificationTicker achievementTicker;

    private void Awake()
    {
        if (MonoSingleton<FadeScreen>.Instance == null)
        {
            Instantiate(fadeScreenPrefab);
        }

        achievementTicker = FindObjectOfType<AchievementNotificationTicker>();
        // Hidden until the unlock screens are done, so notifications do not cover them.
        achievementTicker.gameObject.SetActive(false);
    }

    private IEnumerator Start()
    {
        Shader.WarmupAllShaders();

        MonoSingleton<FadeScreen>.Instance.ShowFadeIn();
        
        var metagame = MetagameManager.instance;
        var localization = LocalizationManager.instance;
        var abilities = AbilitiesDefinitions.instance.abilities;

        MetagameManager.instance.ArenaManager.ClearArena();

        Debug.LogFormat("FULLMETAGAME:  INIT");
        MasterAudio.StartPlaylist("Music");

        var needsSave = false;

        // Look for loading curtain -
        var curtainOverGo = GameObject.Find("CurtainOverAtlas");

        // If there are unlocks to show
        if (MetagameManager.instance.Player.HeroRosterManager.HasNewUnlock()
            || MetagameManager.instance.Player.AdventureManager.HasNewUnlock()
        )
        {
            // Hold the curtain until after the unlocks have shown if one is present

            if (curtainOverGo != null)
            {
                // Turning the curtain black keeps it covering the hub while the unlock window
                // plays.
                curtainOverGo.GetComponent<Image>().color = Color.black;
            }

            needsSave = true;
            yield return StartCoroutine(ShowUnlocks());
        }
        else
        {
            if (curtainOverGo != null)
            {
                curtainOverGo.SetActive(false);
            }
        }

        // Grant achievements before showing metagame
        needsSave |= CheckAchievements();

        achievementTicker.gameObject.SetActive(true);
        var achievementsToShow = new List<string>();
        MetagameManager.instance.Player.AchievementManager.CheckPendingNotification(
            achievementTicker.location,
            achievementsToShow,
            useCache: false
        );

        var hasUnseenAchievements = achievementsToShow.Count > 0;
        if (hasUnseenAchievements)
        {
            yield return new WaitForSeconds(.1f);
        }

        needsSave |= hasUnseenAchievements;

        if (needsSave)
        {
            MetagameManager.instance.SaveGameManager.Save();
        }

        if (VictoryWindow.LastResultWasWin)
        {
            VictoryWindow.LastResultWasWin = false;

            // Typically showing the victory window at the same time that the full metagame scene is
            // loaded will cause mask animations to play in a loaded state, before the animation is able
            // to set it to be unprogressed. Doing this results in a very sudden pop on the polaroids
            // instead of the intended shutter opening/unlocking. To prevent this, we wait a frame to
            // allow other components of the metagame scene to wake up.
            yield return null;

            var polaroids = FindObjectsOfType<AdventurePolaroid>().ToList();
            // Waits until every polaroid has finished its unlock animation before the review
            // prompt can appear.
            yield return new WaitUntil(() => polaroids.All(polaroid => !polaroid.IsUnlocking));

            // We give an extra 0.5 second between the review prompt and the victory window for
            // strings like 'NEW COSMETIC UNLOCKED' to not interfere when the prompt animates in.
            yield return new WaitUntil(() => !AchievementNotificationManager.Instance.IsShowingAchievements);
            yield return new WaitForSeconds(0.5f);

            // Check to see whether to request a user to review the game after victory popup
            PlatformManager.Instance.Utils?.RequestReview();
        }
    }

    private IEnumerator ShowUnlocks()
    {
        // give the scene just a little bit e.g. start the scene
        yield return new WaitForSeconds(.1f);

        var unlockRewards = FindObjectOfType<UIUnlockReward>();

        unlockRewards.OpenWindow(justOpenThisWindow: false);
        yield return new WaitUntil(() => !unlockRewards.IsShowing);
    }

    private bool CheckAchievements()
    {
        var needsSave = false;
        var achievements = MetagameManager.instance.Player.AchievementManager;

        // Grant adventure completion achievements
        // (if save was marked as easy mode, we assume player has finished a normal adventure on power up)
        if (!achievements.IsCompleted("migration_easy_mode"))
        {
            var adventureConfigs = MetagameManager.instance.Player.AdventureManager.AdventuresConfig;
            foreach (var adventure in adventureConfigs.adventures)
            {
                foreach (var achievement in adventure.victoryAchievements)
                {
                    if (!achievements.IsCompleted(achievement))
                        continue;

                    // Transfer completed general adventure completions
                    // to their Normal difficulty achievement instances
                    achievements.IncrementProgress(
                        AchievementHelper.MapGeneralToDifficultyAdventure(achievement, AdventureDifficulty.Normal),
                        1
                    );
                }
            }

            achievements.IncrementProgress("migration_easy_mode", 1);
            needsSave = true;
        }

        // Grant hero collection achievements
        var heroAchievement = MetagameManager.instance.Player.AchievementManager.GetAchievementInstance(MANY_HEROES_UNLOCK_ACHIEVEMENT_NAME);
        var unlockedHeroesCount = MetagameManager.instance.Player.HeroRosterManager.GetUnlockedHeroesCount();
        // Only the difference is added, so running this again never counts a hero twice. For
        // example, 7 unlocked heroes with 5 already counted adds 2.
        var progression = unlockedHeroesCount - heroAchievement.Current;
        if (progression > 0)
        {
            needsSave |= MetagameManager.instance.Player.AchievementManager.IncrementProgress(MANY_HEROES_UNLOCK_ACHIEVEMENT_NAME, progression);
        }

        var legendIds = MetagameManager.instance.Player.HeroRosterManager.HeroRosterConfig.legends
            .Select(config => config.id.ToLower())
            .ToList();

        // Grant wasteland legends completions achievements
        var legendCompleteAchievements = legendIds
            .Select(legendId => MetagameManager.instance.Player.AchievementManager.GetAchievementInstance("wasteland_completed_with_" + legendId))
            .ToList();

        // Each legend's "wasteland_completed_with_<id>" achievement is looked up using the
        // lowercased legend id.
        var legendsCompletedCount = legendCompleteAchievements.Count(instance => instance.IsCompleted());
        var legendsComplete = MetagameManager.instance.Player.AchievementManager.GetAchievementInstance(WASTELAND_MULTIPLE_LEGENDS_ACHIEVEMENT_NAME);
        progression = legendsCompletedCount - legendsComplete.Current;
        if (progression > 0)
        {
            needsSave |= MetagameManager.instance.Player.AchievementManager.IncrementProgress(WASTELAND_MULTIPLE_LEGENDS_ACHIEVEMENT_NAME, progression);
        }

        return needsSave;
    }

    public void AdventureContinue()
    {
        StartGame();
    }

    public void AdventureStartNew(string adventureId)
    {
        // A new adventure gets the roguelike quest assigner unless a strategy is already set.
        if (string.IsNullOrEmpty(SROptions.Current.DefaultContainer.QuestAssignmentStrategy))
        {
            SROptions.Current.DefaultContainer.QuestAssignmentStrategy = "questAssigner-roguelike";
        }

        MetagameManager.instance.Player.AdventureManager.CreateNewAdventure(adventureId, triggerSave: true);
        StartGame();
    }

    private void StartGame()
    {
        StartCoroutine(StartGameCoroutine());
    }

    private IEnumerator StartGameCoroutine()
    {
        if (MonoSingleton<FadeScreen>.Instance != null)
        {
            MonoSingleton<FadeScreen>.Instance.ShowFadeOut();
            HideStuffForTransition();
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            yield return null;
        }

        // Packed assets are used on every platform except Windows and macOS players and the
        // Windows editor.
        MetaGameScene.usingPackedAssets =
            Application.platform != RuntimePlatform.WindowsPlayer
            && Application.platform != RuntimePlatform.OSXPlayer
            && Application.platform != RuntimePlatform.WindowsEditor;

        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("map"));
        yield return null;
    }

    public void HideStuffForTransition()
    {
        if (GameObject.Find("Canvas") != null)
        {
            GameObject.Find("Canvas").GetComponent<Canvas>().enabled = false;
        }

        if (GameObject.Find("DecosAnims") != null)
        {
            GameObject.Find("DecosAnims").SetActive(false);
        }
    }

    public void ResetSession()
    {
        unitSelecting = PartyUnitSelecting.None;
    }

    public string ActiveRunId
    {
        get
        {
            var isRunActive = MetagameManager.instance.SaveGameManager.HasRunInProgress();
            var runId = MetagameManager.instance.GameManager.CurrentAdventure;

            // Gives null when no run is in progress, even if an adventure id is still set.
            return isRunActive ? runId : null;
        }
    }
}
