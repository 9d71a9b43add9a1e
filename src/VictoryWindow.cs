/*
 * Runs the end-of-adventure screen. Awake reads the last fight result, counts victory
 * achievements, splits the summary XP among heroes by steps taken, grants that XP and deletes the
 * saved run. After the fade-in it plays the result audio, shows the sign and starts ShowProgress,
 * which animates the summary and hero progress and reveals the done button. The done button calls
 * CreditsOrMainMenu: a won wasteland run goes through credits and a comic first. MainMenu then
 * fades out, clears MetagameManager.instance and loads sceneToGo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Achievements;
using Elrizo.Legends.View.Hud.VictoryWindow;
using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
using Elrizo.Legends.View.Screens.Transition;
using UnityEngine;
using UnityEngine.UI;

public class VictoryWindow : MonoBehaviour
{
    public Image heroImage;
    public VictorySignComponent victorySign;
    
    [SerializeField]
    private HeroProgressWindow heroProgressWindow;
    public GameObject fadePrefab;

    public GameObject achievementNotificationTicker;
    public GameObject doneButton;
    public Image glowAdditive;

    private List<HeroProgressWindow.HeroProgressInfo>
        progressData = new List<HeroProgressWindow.HeroProgressInfo>();

    private bool fakeProgress;

    [SerializeField]
    private global::Elrizo.Legends.View.Metagame.Screens.Helpers.VariantGOActivator kindVariantGoActivator;

    public Image victoryBackgroundImage;
    /// <summary>
    /// Scene that MainMenu loads; Awake replaces this default with the adventure manager's return
    /// scene.
    /// </summary>
    private string sceneToGo = "atlasGame";

    /// <summary>
    /// Set only on a win whose adventure id is "wasteland", and picks the credits path in
    /// CreditsOrMainMenu.
    /// </summary>
    private bool wastelandCompletedFirstTime;
    private CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        // Without a live MetagameManager the rest of Awake is skipped, including the fade-in that
        // starts the animations.
        if (!MetagameManager.IsInstanceValid) return;

        if (MonoSingleton<FadeScreen>.Instance == null)
        {
            Instantiate(fadePrefab);
            MonoSingleton<FadeScreen>.Instance.updating = true;
        }

        var units = MetagameManager.instance.HeroManager.GetAllHeroes();

        // Takes the first hero whose LEGEND state converts to true through Util.FloatToBool, with
        // a missing state counting as 0; First throws if there is none, so the roster must hold
        // one.
        Hero legend = units.First(unit => Util.FloatToBool(unit.unitDefinition.states.GetValueOrDefault("LEGEND", 0)));

        if (legend.unitDefinition.soundConfig.assetId != null)
        {
            MonoSingleton<AudioController>.Instance.LoadDynamicGroupAsset(legend.unitDefinition.soundConfig.assetId);
        }

        // A missing fight result counts as a win.
        var result = MetagameManager.instance.MapManager.LastFightResult.GetValueOrDefault(FightResult.WIN);

        fakeProgress = false;
        if (!fakeProgress)
        {
            MetagameManager.instance.MapManager.DispatchEventToAllHandlers("runFinished", new AbilityContext());
            if (result == FightResult.WIN)
            {
                LastResultWasWin = true;
                string adventure = MetagameManager.instance.GameManager.CurrentAdventure;
                AdventureDefinition ad =
                    MetagameManager.instance.Player.AdventureManager.AdventuresConfig.adventuresById.GetValueOrDefault(
                        adventure);
                var diff = MetagameManager.instance.GuildManager.Difficulty;
                // Each victory achievement is counted under its general id and again under the id
                // mapped to the guild difficulty.
                foreach (string achievement in ad.victoryAchievements)
                {
                    MetagameManager.instance.Player.AchievementManager.IncrementProgress(achievement, 1);
                    MetagameManager.instance.Player.AchievementManager.IncrementProgress(
                        AchievementHelper.MapGeneralToDifficultyAdventure(achievement, diff), 1);
                }

                wastelandCompletedFirstTime = adventure == "wasteland";

                MetagameManager.instance.MapManager.DispatchEventToAllHandlers("runWon", new AbilityContext());
            }

            float globalGainedXP = CalcAdventureSummary();

            // CalcData reads each hero's current XP as startingXP, so it must run before the
            // GainXP loop; otherwise the display would start from the already raised value.
            progressData = CalcData(globalGainedXP);

            foreach (HeroProgressWindow.HeroProgressInfo heroProgressInfo in progressData)
            {
                MetagameManager.instance.Player.HeroRosterManager.GainXP(heroProgressInfo.id,
                    heroProgressInfo.gainedXP);
            }

            sceneToGo = MetagameManager.instance.Player.AdventureManager.GetReturnToMetagameScene();

            MetagameManager.instance.SaveGameManager.DeleteRun(true);
        }

        doneButton.SetActive(false);
        // A zero-length fade hides the glow at once, and ShowProgress fades it back in.
        glowAdditive.DOFade(0, 0);

        if (result != FightResult.WIN)
        {
            victoryBackgroundImage.gameObject.SetActive(false);
        }

        MonoSingleton<FadeScreen>.Instance.ShowFadeIn().OnComplete(() =>
        {
            if (result == FightResult.WIN)
            {
                string clipName = legend.unitDefinition.soundConfig?.soundClips.GetValueOrDefault("victory");

                if (clipName != null)
                {
                    MasterAudio.PlaySound(clipName);
                }

                MasterAudio.PlaySound("krl_sfx_victoryScreen_victory");
                // Invoke finds PlayMusic by name, so renaming that method stops the music without
                // a compile error; a win starts it after 5 seconds and a loss after 9.
                Invoke("PlayMusic", 5f);
            }
            else
            {
                PlayStingDefeat();
            }

            victorySign.Show(result == FightResult.WIN);

            StartCoroutine(ShowProgress());
        });
    }

    /// <summary>
    /// Computes the summary from the resource config and the guild context, hands its items to the
    /// summary UI that ShowProgress later plays, and returns the total as the XP pool to share.
    /// </summary>
    private float CalcAdventureSummary()
    {
        var adventureSummaryConfigPath = "Balance/AdventureSummary/AdventureSummaryConfig";
        var context = MetagameManager.instance.GuildManager.context;

        var summaryTotal = AdventureSummaryCalculator.CalcSummary(adventureSummaryConfigPath, context);

        Debug.Log($"XP - SUMMARY: total {summaryTotal.total}");

        adventureSummaryUI.InitAdventureSummary(summaryTotal.items);

        return summaryTotal.total;
    }

    private void PlayStingDefeat()
    {
        MasterAudio.PlaySound("krl_sfx_victoryScreen_defeat");
        Invoke("PlayMusic", 9f);
    }

    private void PlayMusic()
    {
        MasterAudio.StartPlaylist("Music");
    }

    /// <summary>
    /// If a VictoryWindowEditHelper in the scene has OverrideProgress set, its filtered list
    /// replaces the real data. Otherwise stepsTaken of current and old heroes is summed per
    /// UniqueId, and each hero gets round(steps / totalSteps * pool): 30 and 10 steps with 100 XP
    /// give 75 and 25. The rounded shares need not add up to the pool, since three one-step heroes
    /// get 33 each of 100. Zero total steps gives every hero 0.
    /// </summary>
    private List<HeroProgressWindow.HeroProgressInfo> CalcData(float globalGainedXP)
    {
        VictoryWindowEditHelper sceneHelper = FindObjectOfType<VictoryWindowEditHelper>();
        if (sceneHelper != null && sceneHelper.OverrideProgress)
        {
            var scene = sceneHelper.GetProgressInfos();
            fakeProgress = true;
            return scene;
        }

        List<Tuple<string, int>> pairs = (from hero in MetagameManager.instance.HeroManager.GetAllHeroes()
                .Union(MetagameManager.instance.HeroManager.GetOldHeroes()).ToList()
                                          select new Tuple<string, int>(hero.UniqueId,
                                              (int)hero.stats.GetStatValue("stepsTaken"))
            into tuple
                                          group tuple by tuple.Item1
            into tuples
                                          select new Tuple<string, int>(tuples.Key, tuples.Sum(tuple => tuple.Item2)))
            .ToList();
        float totalSteps = pairs.Sum(tuple => tuple.Item2);

        List<Tuple<string, int, int>> calculatedGainedXP = pairs
            .Select(tuple => new Tuple<string, int, int>(tuple.Item1, tuple.Item2,
                totalSteps > 0 ? Mathf.RoundToInt(tuple.Item2 / totalSteps * globalGainedXP) : 0)).ToList();

        foreach (Tuple<string, int, int> pair in
                 calculatedGainedXP)
        {
            var id = pair.Item1;
            var steps = pair.Item2;
            var gainedXP = pair.Item3;

            Debug.Log($"XP: {id} gained {gainedXP}. Steps {steps}");
        }

        Debug.Log($"XP: totalSteps: {totalSteps}");

        // Here xp is the step count, and it goes into stepsTaken.
        var finalResult = (from tuple in calculatedGainedXP
                let id = tuple.Item1
                let xp = tuple.Item2
                let result = MetagameManager.instance.Player.HeroRosterManager.GetXP(id)
                let gainedXP = tuple.Item3
                select new HeroProgressWindow.HeroProgressInfo()
                {
                    id = id, startingXP = result, gainedXP = gainedXP, stepsTaken = xp
                })
            .ToList();
        return finalResult;
    }

    /// <summary>
    /// After 1 second the glow fades up, the hero panel is filled and the summary animation plays
    /// out. The done button is scheduled 1 second later while the hero animation runs. After
    /// another second the achievement ticker starts, and the coroutine waits until no achievements
    /// are showing.
    /// </summary>
    private IEnumerator ShowProgress()
    {
        yield return new WaitForSeconds(1f);
        glowAdditive.DOFade(0.36078432f, 1f);

        heroProgressWindow.ShowHeroProgress(progressData);
        yield return StartCoroutine(adventureSummaryUI.ShowAdventureSummary(null));

        Invoke("ShowButton", 1f);

        yield return StartCoroutine(heroProgressWindow.ShowHeroProgressAnim());

        yield return new WaitForSeconds(1f);
        achievementNotificationTicker.SetActive(true);
        do
        {
            yield return null;
        } while (MonoSingleton<AchievementNotificationManager>.Instance.IsShowingAchievements);
    }

    private void ShowButton()
    {
        doneButton.SetActive(true);
    }

    /// <summary>
    /// Once loadingNextScreen is set, further presses do nothing, because this class never clears
    /// it.
    /// </summary>
    public void CreditsOrMainMenu()
    {
        if (loadingNextScreen)
        {
            return;
        }

        loadingNextScreen = true;

        if (wastelandCompletedFirstTime)
        {
            StartCoroutine(ShowCredits());
        }
        else
        {
            MainMenu();
        }
    }

    /// <summary>
    /// Fades this window out, waits 2 seconds, then spawns the credits with end-game music and a
    /// close button. It chains the post-credits comic, which in turn ends in MainMenu.
    /// </summary>
    public IEnumerator ShowCredits()
    {
        canvasGroup.DOFade(0, 0.2f);
        yield return new WaitForSeconds(2f);

        var credits = Instantiate(DataHelper.LoadCreditPrefab()).GetComponentInChildren<CreditsScreenController>();
        credits.PlayEndGameMusic();
        credits.HideBackButtonAndShowCloseButton();

        credits.SetOnCompletedCallback(() => { StartCoroutine(ShowPostCreditsComic()); });
    }

    public IEnumerator ShowPostCreditsComic()
    {
        yield return new WaitForSeconds(2f);
        Instantiate(DataHelper.LoadComicPrefab("ComicPostCredits")).GetComponentInChildren<ComicController>()
            .SetOnComicCompletedCallback(() => { MainMenu(); });
    }

    public void MainMenu()
    {
        Debug.Log("MainMenu");

        MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true, true).OnComplete(() =>
        {
            MetagameManager.instance = null;

            TransitionSceneComponent.TransitionToNextScene("scenes",
                SceneDB.GetScene(sceneToGo));
        });
    }

    /// <summary>
    /// Static, so it keeps its value across scene loads; Awake sets it on a win, and this class
    /// never sets it back to false.
    /// </summary>
    public static bool LastResultWasWin;
    public AdventureSummaryUI adventureSummaryUI;

    private bool loadingNextScreen;
}
