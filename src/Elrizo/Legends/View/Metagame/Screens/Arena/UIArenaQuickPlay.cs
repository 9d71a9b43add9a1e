/*
 * Controls the arena panel for both quick play and the daily challenge. SetUIToDaily picks the
 * mode, and the isDaily flag then steers RefreshDailyInfo, GetDefaultSelected and ShowHelp.
 * LoadData has the arena manager take a seed and set up the arena. RefreshView then rebuilds the
 * hero and diversifier bars and the debug label from the manager's state. Difficulty and help open
 * as instantiated popups whose references stay set until their close callbacks clear them, which
 * is what IsShowingAPopup reports. Starting combat and showing non-native leaderboards are handed
 * to the parent UIArena.
 */
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Metagame.Screens.DifficultySelection;
using Elrizo.Legends.View.Metagame.Screens.Helpers;
using Elrizo.Legends.View.Metagame.Screens.ProgressionHelp;
using Elrizo.Localization;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaQuickPlay : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public Animator animator;
        public UIArenaHeroBar heroBar;
        public UIArenaDiversifierBar diversifierBar;
        [SerializeField] public TextMeshProUGUI difficultyTMP;
        [SerializeField] public TextMeshProUGUI titleTMP;
        [SerializeField] public TextMeshProUGUI descriptionTMP;
        [SerializeField] public VariantGOActivator quickOrDailyVariant;
        [SerializeField] public VariantGOActivator storeIconVariant;
        [SerializeField] public UIArenaNextInIndicator nextInIndicator;
        [SerializeField] public Button startGameButton;
        /// <summary>
        /// Not serialized, so it is false after each load until SetUIToDaily assigns it.
        /// </summary>
        [NonSerialized] public bool isDaily = false;
        
        [SerializeField] public UIArena uiArena;
        [SerializeField] public TextMeshProUGUI scoreTMP;
        [SerializeField] public GameObject scoreGameObject;

        public void Start(){
            this.nextInIndicator.gameObject.SetActive(false);
        }

        public bool IsUIActive => this.canvasGroup.interactable;

        /// <summary>
        /// A time of -1 means the daily is playable, so focus goes to the start button. Otherwise
        /// focus goes to the first Button under the store icon variant, or to null if it has none.
        /// </summary>
        public GameObject GetDefaultSelected() {
            if (MetagameManager.instance.ArenaManager.TimeToNextDaily() == -1)
                return this.startGameButton.gameObject;
            else {
                var gift = this.storeIconVariant.GetComponentInChildren<UnityEngine.UI.Button>();
                return gift != null? gift.gameObject: null;
            }
        }

        public void RefreshDailyInfo() {
            // In daily mode, any time other than -1 means the daily is locked: the countdown
            // shows, the start button is disabled, and the current score appears when the manager
            // has one. Quick play always enables the button and hides the countdown and score.
            if (this.isDaily) {

                int timeToNextDaily = MetagameManager.instance.ArenaManager.TimeToNextDaily();
                bool isUnavailable = timeToNextDaily != -1;
                this.nextInIndicator.gameObject.SetActive(isUnavailable);
                this.startGameButton.interactable = !isUnavailable;
                if (isUnavailable){
                    this.nextInIndicator.SetTime(timeToNextDaily);
                    var score = MetagameManager.instance.ArenaManager.CurrentScore();
                    if (score != null) {
                        scoreGameObject.SetActive(true);
                        LocalizationComponent.SetFinalText(scoreTMP, score.Value.ToString());
                    }
                } else
                    scoreGameObject.SetActive(false);           

            }else{
                this.nextInIndicator.gameObject.SetActive(false);
                this.startGameButton.interactable = true;
                scoreGameObject.SetActive(false);
            }
        }

        public void ShowQuickPlayArena(bool showingQuickPlay, bool withAnim=false) {
            canvasGroup.CanvasGroupActive(showingQuickPlay, false);
            this.heroBar.Clear();
            this.diversifierBar.Clear();
            var heroes = MetagameManager.instance.ArenaManager.GetHeroes();
            // The sort key puts Legend-tagged heroes first, then higher levels, with the original
            // index breaking ties. For example, a Legend of level 2 at index 3 scores -1000-200+3
            // = -1197 and sorts before a level 5 hero at index 0, which scores -500.
            heroes = heroes
                .Select((hero, i) => Tuple.Create(hero, i))
                .OrderBy(u => u.Item1.unitDefinition.cinematicTags.Contains("Legend").BoolToFloat() * -1000 + u.Item1.unitDefinition.stats["level"] * -100 + u.Item2)
                .Select((tuple) => tuple.Item1)
                .ToList();

            for (int i = 0; i < heroes.Count; i++) {
                Hero hero = heroes[i];
                this.heroBar.AddHero(hero, i,withAnim);
            }
            var diversifiers = MetagameManager.instance.ArenaManager.ActiveDiversifiersConfigs;
            for (int i = 0; i < diversifiers.Count; i++) {
                ArenaDiversifier diversifier = diversifiers[i];
                // Each diversifier is added with its current active state, read from the manager,
                // and its position in the list.
                bool isActive = MetagameManager.instance.ArenaManager.IsDiversifierActive(diversifier.id);
                this.diversifierBar.AddDiversifier(diversifier, isActive, ClickedDiversifier, i, withAnim);
            }
            
            this.RefreshDifficulty();         
        }        

        private void ClickedDiversifier(ArenaDiversifier diversifier) {  
        }
        
        public void RefreshDifficulty() {
            AdventureDifficulty advDifficulty = MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty;
            this.difficultyTMP.SetLocalizableText(LocalizationHelper.DifficultyTitle(advDifficulty));
        }
        
        public bool IsShowingAPopup => difficulyPopup != null || helpPopup != null;

        private UIDifficultySelectionPopup difficulyPopup;
        /// <summary>
        /// Instantiates a new popup on each call. Its callback stores the chosen difficulty on the
        /// player, updates the label and clears the popup reference.
        /// </summary>
        public void ChangeDifficulty() {
            var go = Instantiate(DataHelper.LoadDifficultySelectionPopup());
            this.difficulyPopup = go.GetComponentInChildren<UIDifficultySelectionPopup>();
            difficulyPopup.Show(MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty, (AdventureDifficulty difficulty) => {
                MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty = difficulty;
                this.RefreshDifficulty();
                this.difficulyPopup = null;
            });
        }

        public void SetUIToDaily(bool isDaily) {
            this.isDaily = isDaily;

            // The mode picks the variant and the localized title and description. The store icon
            // variant is set to "default" first, then to the store named in the build config.
            this.quickOrDailyVariant.SetVariant(isDaily ? "daily" : "qpa");
            this.titleTMP.SetLocalizableText(LocalizationHelper.QPATitle(isDaily));
            this.descriptionTMP.SetLocalizableText(LocalizationHelper.QPADescription(isDaily));
            storeIconVariant.SetVariant("default");
            storeIconVariant.SetVariant(BuildFlavors.config.store);
            this.animator.Play("Opening", -1, 0);
        }

        void ShowDebugInfo() {
            uiArena.debugCombatName.text = MetagameManager.instance.ArenaManager.Combat + " " + MetagameManager.instance.ArenaManager.GetSeed();
        }

        public void RefreshView(bool withAnim = false) {
            this.ShowQuickPlayArena(true,withAnim);
            this.ShowDebugInfo();
        }

        /// <summary>
        /// Manager setup runs before RefreshView because the view reads the heroes, diversifiers
        /// and seed back from the manager. A null seed is passed straight to SetSeed, and Randomize
        /// calls this with null and animation on.
        /// </summary>
        public void LoadData(int? seed = null, bool withAnim = false) {
            MetagameManager.instance.ArenaManager.SetSeed(seed);
            MetagameManager.instance.ArenaManager.SetupArena(false);
            this.RefreshView(withAnim);
        }

        public void Randomize() {
            LoadData(null,true);
        }
        
        public void StartCombat() {
            uiArena.StartCombat();
        }

        /// <summary>
        /// Does nothing when no achievements service is registered. A native leaderboard is opened
        /// through the arena manager. Otherwise this panel hides while the in-game leaderboards
        /// panel shows and loads its data.
        /// </summary>
        public void ShowLeaderboard() {
            var achievementService = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
            if (achievementService != null) {


                if (achievementService.IsLeaderboardUINative()) {
                    MetagameManager.instance.ArenaManager.ShowDailyLeaderboard();
                } else {
                    uiArena.leaderboardsUI.canvasGroup.CanvasGroupActive(true);
                    this.canvasGroup.CanvasGroupActive(false);
                    uiArena.leaderboardsUI.LoadLeaderboardsData();
                }
            }
        }
        
        private UIArenaHelpPopup helpPopup;
        /// <summary>
        /// The popup gets 0 as its second argument in daily mode and 1 in quick play. Closing it
        /// clears the reference that IsShowingAPopup checks.
        /// </summary>
        public void ShowHelp() {
            var go = Instantiate(DataHelper.LoadArenaHelpPopup());
            this.helpPopup = go.GetComponentInChildren<UIArenaHelpPopup>();
            helpPopup.Show(() => {                
                this.helpPopup = null;
            }, isDaily ? 0 : 1);
        }
    }
}
