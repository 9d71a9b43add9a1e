/*
 * Shows the arena result screen. Awake takes the fight result and score from ArenaManager, or from
 * a VictoryWindowArenaEditHelper when one overrides or no MetagameManager exists. For real runs it
 * also submits daily-challenge scores, counts achievements and saves. Score items become running
 * totals, so the score readout counts up while the summary animates after the fade-in. Start
 * prepares the leaderboard and store icon; the leaderboard panel opens from a button and closes
 * with Cancel, and Continue fades out, clears MetagameManager.instance and loads sceneToGo.
 */
using System.Collections;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Achievements;
using Elrizo.Legends.View.Hud.VictoryWindow;
using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
using Elrizo.Legends.View.Metagame.Screens.Arena;
using Elrizo.Legends.View.Screens.Transition;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VictoryWindowArena : MonoBehaviour
{
    private const string ACHIEVEMENT_WIN_QPA = "qpa_win_multiple_combats";

    public VictorySignComponent victorySign;

    public GameObject fadePrefab;
    /// <summary>
    /// Both win ids are counted on a daily-challenge win, while the play ids below are counted on
    /// every daily challenge.
    /// </summary>
    private readonly string[] ACHIEVEMENT_WIN_DAILY =  {"qpa_win_daily_challenge", "qpa_win_multiple_daily_challenge"};
    private readonly string[] ACHIEVEMENT_PLAY_DAILY = {"qpa_play_multiple_daily_challenge_1", "qpa_play_multiple_daily_challenge_2"};

    public GameObject achievementNotificationTicker;

    public Image glowAdditive;

    /// <summary>
    /// The override path changes this to victoryArena, so leaving the screen reloads it.
    /// </summary>
    private string sceneToGo = "atlasGame";

    public Image victoryBackgroundImage;
    private CanvasGroup canvasGroup;

    public AdventureSummaryUI adventureSummaryUI;

    private AdventureSummaryTotal scoreData;
    public VictoryWindowScore scoreUI;

    public TextMeshProUGUI seedDebug;

    public CanvasGroup scoreCanvasGroup;
    public CanvasGroup buttonsCanvasGroup;
    public GameObject leaderboardButton;

    public CanvasGroup victoryCanvasGroup;
    public CanvasGroup leaderboardCanvasGroup;

    public UIArenaLeaderboards uiArenaLeaderboards;

    [SerializeField]
    public global::Elrizo.Legends.View.Metagame.Screens.Helpers.VariantGOActivator storeIconVariant;


    void Awake()
    {        
        seedDebug.gameObject.SetActive(false);
        leaderboardButton.SetActive(false);

        canvasGroup = GetComponent<CanvasGroup>();
        // Score and buttons start invisible until ShowProgress and ShowButton fade them in.
        scoreCanvasGroup.alpha = 0;
        buttonsCanvasGroup.alpha = 0;

        if (MonoSingleton<FadeScreen>.Instance == null)
        {
            Instantiate(fadePrefab);
            MonoSingleton<FadeScreen>.Instance.updating = true;
        }

        FightResult result = FightResult.WIN;

        // Prefers a helper with shouldOverride set and otherwise takes the first one found;
        // helpers[0] throws if the scene has none, so at least one helper must be present.
        var helpers = FindObjectsOfType<VictoryWindowArenaEditHelper>();
        var editHelper = helpers.FirstOrDefault((helper) => helper.shouldOverride);


        if (editHelper == null)
        {
            editHelper = helpers[0];
        }

        // Without a valid MetagameManager the helper is forced into override mode and kept across
        // scene loads, so the screen runs on its data.
        if (!MetagameManager.IsInstanceValid && !editHelper.shouldOverride)
        {
            editHelper.shouldOverride = true;

            DontDestroyOnLoad(editHelper.gameObject);
        }

        if (!editHelper.shouldOverride)
        {
            result = MetagameManager.instance.MapManager.LastFightResult.GetValueOrDefault(FightResult.WIN);
            scoreData = MetagameManager.instance.ArenaManager.CalculateScore();

            var seed = MetagameManager.instance.ArenaManager.GetSeed();
            seedDebug.text = seed.ToString();

            // Daily challenges submit the turn-adjusted total and enable the leaderboard button.
            if (MetagameManager.instance.ArenaManager.IsDailyChallenge())
            {
                MetagameManager.instance.ArenaManager.SubmitScore(scoreData.totalWithTurns);
                leaderboardButton.SetActive(true);
            }

            ProcessAchievements(result);
            MetagameManager.instance.SaveGameManager.Save();
        }
        else
        {            
            result = editHelper.fightResult;
            scoreData = editHelper.CalcScore();
            sceneToGo = "victoryArena";
        }

        // Rewrites each item's summaryXP as a running total scaled by totalWithTurns / total. With
        // total 200, totalWithTurns 300 and items of 100 and 100, the scale is 1.5 and the values
        // become 150 and 300. A zero total gives a scale of 0, so every value becomes 0.
        float scale = scoreData.total != 0 ? ((float)scoreData.totalWithTurns / scoreData.total) : 0f;
        var acc = 0f;
        foreach (AdventureSummaryItemData summaryItemData in scoreData.items)
        {
            acc += (summaryItemData.summaryXP * scale);
            summaryItemData.summaryXP = acc;
        }

        adventureSummaryUI.InitAdventureSummary(scoreData.items);

        glowAdditive.DOFade(0, 0);

        if (result != FightResult.WIN)
        {
            victoryBackgroundImage.gameObject.SetActive(false);
        }

        scoreUI.Init();

        MonoSingleton<FadeScreen>.Instance.ShowFadeIn().OnComplete(() =>
        {
            if (result == FightResult.WIN)
            {
                MasterAudio.PlaySound("krl_sfx_victoryScreen_victory");
                Invoke("PlayMusic", 5f);
            }
            else
            {
                PlayStingDefeat();
            }

            victorySign.Show(result == FightResult.WIN);

            StartCoroutine(ShowProgress());
        });

        victoryCanvasGroup.gameObject.SetActive(true);
        // The leaderboard panel starts hidden while the victory panel shows.
        Util.CanvasGroupActive(leaderboardCanvasGroup, false, false);
    }

    /// <summary>
    /// Loads leaderboard data up front only when the platform has no native leaderboard UI; without
    /// an achievements service nothing is loaded.
    /// </summary>
    private void Start()
    {
        // Leaderboard
        IServiceAchievements platformAchievements =
            (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);

        if (platformAchievements != null)
        {
            if (!platformAchievements.IsLeaderboardUINative())
            {
                uiArenaLeaderboards?.LoadLeaderboardsData();
            }
        }

        // Store Icon
        storeIconVariant.SetVariant("default");
        // The default variant is applied first, then the variant for this build's store.
        storeIconVariant.SetVariant(BuildFlavors.config.store);
    }

    private void Update()
    {
        // Cancel closes the leaderboard only while it is visible.
        if (UnityEngine.Input.GetButtonDown("Cancel"))
        {
            if (leaderboardCanvasGroup.alpha > 0)
            {
                HideLeaderboard();
            }
        }
    }

    /// <summary>
    /// Daily challenges count the play achievements every time and the win achievements only on a
    /// win. Other arena fights count only wins, under the general id and again under the id mapped
    /// to the selected adventure difficulty.
    /// </summary>
    private void ProcessAchievements(FightResult result)
    {
        if (MetagameManager.instance.ArenaManager.IsDailyChallenge())
        {
            foreach (string achievement in ACHIEVEMENT_PLAY_DAILY)
            {
                MetagameManager.instance.Player.AchievementManager.IncrementProgress(achievement, 1);
            }

            if (result == FightResult.WIN)
            {
                foreach (string achievement in ACHIEVEMENT_WIN_DAILY)
                {
                    MetagameManager.instance.Player.AchievementManager.IncrementProgress(achievement, 1);
                }
            }
        }
        else
        {
            if (result == FightResult.WIN)
            {
                var diff = MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty;
                MetagameManager.instance.Player.AchievementManager.IncrementProgress(ACHIEVEMENT_WIN_QPA, 1);
                MetagameManager.instance.Player.AchievementManager.IncrementProgress(
                    AchievementHelper.MapGeneralToDifficultyAdventure(ACHIEVEMENT_WIN_QPA, diff), 1);
            }
        }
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
    /// After 1 second the glow and score fade in, and the summary animation reports each item to
    /// ScoreProgress. The buttons appear 1 second after the animation ends, and the coroutine then
    /// waits frame by frame until no achievement notifications are showing.
    /// </summary>
    private IEnumerator ShowProgress()
    {
        yield return new WaitForSeconds(1f);
        glowAdditive.DOFade(0.36078432f, 1f);

        scoreCanvasGroup.DOFade(1f, 0.3f);
        yield return StartCoroutine(adventureSummaryUI.ShowAdventureSummary(ScoreProgress));

        // ShowButton is called by name through Invoke, as PlayMusic is, so renaming either method
        // breaks the call without a compile error.
        Invoke("ShowButton", 1f);

        achievementNotificationTicker.SetActive(true);
        do
        {
            yield return null;
        } while (MonoSingleton<AchievementNotificationManager>.Instance.IsShowingAchievements);
    }

    /// <summary>
    /// Shows the cumulative value built in Awake, rounded to the nearest integer.
    /// </summary>
    private void ScoreProgress(AdventureSummaryItemData summaryItemData)
    {
        scoreUI.Set(Mathf.RoundToInt(summaryItemData.summaryXP));
    }

    private void ShowButton()
    {
        buttonsCanvasGroup.DOFade(1f, 0.3f);
    }

    public void Continue()
    {
        MainMenu();
    }

    public void MainMenu()
    {
        Debug.Log("MainMenu");

        MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true, true).OnComplete(() =>
        {
            // The manager instance is cleared only after the fade-out, just before the next scene
            // loads.
            MetagameManager.instance = null;

            TransitionSceneComponent.TransitionToNextScene("scenes",
                SceneDB.GetScene(sceneToGo));
        });
    }

    /// <summary>
    /// With a native leaderboard UI, ArenaManager shows it. Otherwise the victory panel is hidden,
    /// the leaderboard panel is shown and its data is reloaded.
    /// </summary>
    public void ShowLeaderboard() {
        IServiceAchievements platformAchievements =
            (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
        if (platformAchievements != null)
        {
            if (platformAchievements.IsLeaderboardUINative())
            {
                MetagameManager.instance.ArenaManager.ShowDailyLeaderboard();
            }
            else 
            {
                victoryCanvasGroup.gameObject.SetActive(false);
                Util.CanvasGroupActive(leaderboardCanvasGroup, true, true);
                uiArenaLeaderboards?.LoadLeaderboardsData();
            }
        }
    }
    
    public void HideLeaderboard() {
        victoryCanvasGroup.gameObject.SetActive(true);
        Util.CanvasGroupActive(leaderboardCanvasGroup, false, true);
    }
}
