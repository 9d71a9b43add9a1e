/*
 * Shows the current dialog node as a book window on the map. Awake registers the window with the
 * map UIManager, along with flag pairs for the heroes bar, inventory and heroes admin windows.
 * Showing or hiding the dialog notifies that manager; showing also interrupts the party token's
 * movement and plays a sound. A node's text is parsed into pages of lines once. Each refresh shows
 * the lines up to lineIndex under a description balloon, with response buttons only once the last
 * line of the last page is reached. Each refresh also passes a challenge it has not met before to
 * the matching cheat panel.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View.Utils;
using DarkTonic.MasterAudio;

namespace Elrizo.Legends.View.Game.Dialogs
{
    public class DialogViewManagerMap : Elrizo.Legends.View.Game.Dialogs.DialogViewManager, 
        Elrizo.Legends.View.Map.Screens.IUIWindow
    {
        public override void Awake()
        {
            base.Awake();
            // The end button is built once from its prefab under the response container and starts
            // inactive.
            this.clickToEnd = GameObject
                .Instantiate<GameObject>(this.clickToEndPrefab, this.responseContainer)
                .GetComponent<DialogViewResponseButton>();
            
            this.clickToEnd.gameObject.SetActive(false);
            Elrizo.Legends.View.Map.Screens.UIManager instance = 
                Elrizo.Legends.Utils
                    .MonoSingleton<Elrizo.Legends.View.Map.Screens.UIManager>.Instance;
            
            // Flag pairs applied to other map windows when this one is shown or hidden. The heroes
            // admin window appears only in the list used on showing.
            Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrix value = 
                new Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrix
                {
                    onShowWindow = new List<KeyValuePair<string, 
                        Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>>
                    {
                        new KeyValuePair<string, 
                            Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>(
                            "map_heroes_bar", 
                            new Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(
                                true, false)),
                        new KeyValuePair<string, 
                            Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>(
                            "map_inventory", 
                            new Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(
                                true, false)),
                        new KeyValuePair<string, 
                            Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>(
                            "map_heroes_admin",
                            new Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(
                                false, false))
                    },
                    onHideWindow = new List<KeyValuePair<string, 
                        Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>>
                    {
                        new KeyValuePair<string, 
                            Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>(
                            "map_heroes_bar", 
                            new Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(
                                true, true)),
                        new KeyValuePair<string, 
                            Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef>(
                            "map_inventory", 
                            new Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrixDef(
                                true, true))
                    }
                };
            
            instance.RegisterWindow(
                "dialog_view_manager_map", 
                this, 
                false, 
                true, 
                new Elrizo.Legends.View.Map.Screens.UIManager.WindowsVisibilityMatrix?(value));
        }

        public override void Start()
        {
            // Hides the dialog without the tween. It then caches the event description's
            // simulator, which may be null; RefreshText checks for that before calling Init.
            this.HideDialog(false);
            this.kRLTextConsoleSimulator = 
                this.mapConfig.eventDescription.GetComponent<TweenTextConsoleSimulator>();
            // An empty balloon list makes the first refresh build the description balloon.
            this.mapConfig.ballons = new List<GameObject>();
        }

        public override void ShowDialog()
        {
            this.ShowDialog(null);
        }

        public void HideDialog()
        {
            this.HideDialog(true);
        }

        public override void ShowDialog(Action onComplete)
        {
            // Resetting the page state makes the next RefreshText parse the node's text again and
            // start from its first line.
            this.lineIndex = 0;
            this.pageIndex = 0;
            this.linesPerPages.Clear();
            base.ShowDialog(onComplete);
            Elrizo.Legends.Utils
                .MonoSingleton<Elrizo.Legends.View.Map.Screens.UIManager>.Instance.OnShowWindow(this);
            Elrizo.Legends.Utils.MonoSingleton<
                Elrizo.Legends.View.Map.NewMapManagerComponent>.Instance.partyToken.InterruptPartyMovement();
            MasterAudio.PlaySound("krl_sfx_mapGeneric_openBook");
        }

        public override void HideDialog(bool withTween = true)
        {
            // The UI manager is told about the hide after the base hide has run, whether or not it
            // tweens.
            base.HideDialog(withTween);
            Elrizo.Legends.Utils
                .MonoSingleton<Elrizo.Legends.View.Map.Screens.UIManager>.Instance.OnHideWindow(this);
        }
        protected override void ClearBallons()
        {
            // Every balloon is destroyed and the list emptied. The next RefreshText then finds an
            // empty list and creates a fresh description balloon.
            foreach (GameObject gameObject in this.mapConfig.ballons)
            {
                UnityEngine.Object.Destroy(gameObject.gameObject);
            }

            this.mapConfig.ballons.Clear();
        }
        /// <summary>
        /// Rebuilds the book for the current node, in the shape of the in-game view: a description
        /// balloon with the node's icon and narrator opens the balloon stack, the event description
        /// types the lines of the page shown so far, and below come either one button that goes on
        /// through the pages or, under the last line, one button per response. A response that is
        /// not enabled answers only when forced; while the dice of a challenge roll, the continue
        /// button waits hidden until the dice spawner shows it with the result.
        /// </summary>
        public override void RefreshText()
        {
            this.ClearResponses();
            Dialog currentDialog =
                Elrizo.Legends.Model.Metagame.MetagameManager
                    .instance.DialogManager.CurrentDialog;
            DialogDisplayInfo info = currentDialog.info;
            // The cheat panels are updated on every refresh, including each further line of the
            // same node, before the text is rebuilt.
            this.ProcessChallengeCheat();

            // Set after a choice and on a new page, so each of them starts a new stack.
            if (this.mustClearBallonsStack)
            {
                this.ClearBallons();
            }

            // Parsing runs once per node, because the list is emptied only when the dialog opens
            // and when the responses are shown.
            if (this.linesPerPages.Count == 0)
            {
                this.ParseTextWithMultiLines(currentDialog);
            }

            if (this.mapConfig.ballons.Count == 0)
            {
                GameObject ballon = GameObject.Instantiate<GameObject>(this.descriptionBallon, this.mapDialogTexts);
                ballon.SetActive(true);
                // The node names an item's icon; a node without one shows the event's icon.
                ballon.GetComponentInChildren<UnityEngine.UI.Image>().sprite =
                    this.itemIconsDB.GetSpriteByName(info.icon, this.defaultEventIcon);
                LocalizationComponent.SetFinalText(
                    ballon.GetComponentInChildren<TMPro.TextMeshProUGUI>(), info.narrator ?? "");
                this.mapConfig.ballons.Add(ballon);
            }

            // With lineIndex 2, the first three lines of the current page are joined with
            // newlines; with lineIndex 0, only the first line shows.
            LocalizationComponent.SetFinalText(
                this.mapConfig.eventDescription.GetComponent<TMPro.TextMeshProUGUI>(),
                string.Join("\n", this.linesPerPages[this.pageIndex].Take(this.lineIndex + 1)));
            if (this.kRLTextConsoleSimulator != null)
            {
                this.kRLTextConsoleSimulator.Init();
            }

            // The responses come under the node's last line; before it, the button goes on through
            // the pages.
            if (info.responses.Count > 0 && this.pageIndex == this.linesPerPages.Count - 1
                && this.lineIndex == this.linesPerPages[this.pageIndex].Length - 1)
            {
                // Setting the flag makes the refresh after a choice clear the balloons, so the
                // next node begins its own stack with a new description balloon.
                this.mustClearBallonsStack = true;
                // A response leads to another node, whose text starts again on its first page.
                this.linesPerPages.Clear();
                this.pageIndex = 0;
                this.lineIndex = 0;
                for (int i = 0; i < info.responses.Count; i++)
                {
                    DialogDisplayInfoResponse responseInfo = info.responses[i];
                    DialogViewResponseButton button = GameObject
                        .Instantiate<DialogViewResponseButton>(
                            this.responseButton, this.responseContainer)
                        .GetComponent<DialogViewResponseButton>();

                    button.gameObject.SetActive(true);
                    button.index = i;
                    // A disabled response still gets a button, but its click goes to
                    // HandleNotEnabledResponse.
                    button.callback = responseInfo.enabled
                        ? (Action<int>)this.HandleResponse
                        : this.HandleNotEnabledResponse;

                    // A dice challenge is framed by its dice (doom before glorious), an item
                    // challenge shows the item; other responses show no portrait.
                    Sprite portrait = null;
                    if (responseInfo.challenge is DiceChallenge diceChallenge)
                    {
                        // Doom is tested first, so a roll with both kinds gets the doom frame. A
                        // dice challenge with neither kind shows no portrait.
                        if (diceChallenge.diceResults.Any(die => die.kind == DiceChallenge.DiceResult.DiceKind.Doom))
                        {
                            portrait = this.doomFrame;
                        }
                        else if (diceChallenge.diceResults.Any(die => die.kind == DiceChallenge.DiceResult.DiceKind.Glorious))
                        {
                            portrait = this.gloriousFrame;
                        }
                    }
                    else if (responseInfo.challenge is RequiredItemChallenge itemChallenge)
                    {
                        portrait = this.itemIconsDB.GetSpriteByName(itemChallenge.itemId, this.defaultEventIcon);
                    }

                    // The portrait frame's parent is hidden whenever no sprite was chosen, so an
                    // earlier button's frame state does not matter.
                    button.whoPortrait.transform.parent.gameObject.SetActive(portrait != null);
                    if (portrait != null)
                    {
                        button.SetPortrait(portrait);
                    }

                    button.SetText(responseInfo.text);
                    this.responses.Add(button);
                }

                return;
            }

            this.mustClearBallonsStack = false;
            DialogViewResponseButton continueButton = GameObject
                .Instantiate<DialogViewResponseButton>(
                    this.clickToContinue, this.responseContainer)
                .GetComponent<DialogViewResponseButton>();

            // Hidden only while the current node's challenge is a DiceChallenge whose Result is
            // still null; with any other challenge, or none, the button is active at once.
            continueButton.gameObject.SetActive(
                !(currentDialog.challenge is DiceChallenge rolling && rolling.Result == null));
            // Index -1 marks the continue button, as in the in-game view.
            continueButton.index = -1;
            continueButton.callback = this.HandleContinueMultiLines;
            this.responses.Add(continueButton);
        }

        /// <summary>
        /// Hides all three panels only under the same condition as ProcessChallengeCheat's early
        /// exit: no challenge, or the challenge already recorded. A challenge not yet recorded
        /// leaves the panels as they are.
        /// </summary>
        public void HideChallengeCheat()
        {
            Dialog currentDialog = 
                Elrizo.Legends.Model.Metagame.MetagameManager
                    .instance.DialogManager.CurrentDialog;
            
            if (currentDialog.challenge == null || 
                currentDialog.challenge == this.lastChallenge)
            {
                this.diceChallengeCheat.Hide();
                this.challengeCheat.Hide();
                this.rewardChallengeCheat.Hide();
            }
        }

        /// <summary>
        /// Each challenge reaches a cheat panel only once. Because lastChallenge records it, later
        /// refreshes that stay on the same challenge take the early exit and hide all three panels.
        /// </summary>
        public void ProcessChallengeCheat()
        {
            Dialog currentDialog = 
                Elrizo.Legends.Model.Metagame.MetagameManager
                    .instance.DialogManager.CurrentDialog;
            
            if (currentDialog.challenge == null || 
                currentDialog.challenge == this.lastChallenge)
            {
                this.diceChallengeCheat.Hide();
                this.challengeCheat.Hide();
                this.rewardChallengeCheat.Hide();
                return;
            }
                        
            switch (currentDialog.challenge)
            {
                case DiceChallenge challenge:
                    this.diceChallengeCheat.Show(currentDialog.challenge);
                    break;
                
                case RewardChallengeProxy challenge:
                    this.rewardChallengeCheat.Show(currentDialog.challenge);
                    // Only the reward case sets extraContinueCallback; the other cases leave
                    // whatever value it already had.
                    this.extraContinueCallback = 
                        this.rewardChallengeCheat.ResultsGiven;
                    break;
                
                default:
                {
                    // Other challenge types get a panel only when the ChallengeCheats option is
                    // on. lastChallenge is recorded either way, so turning the option on later
                    // does not show that same challenge.
                    if (SROptions.Current.DefaultContainer.ChallengeCheats)
                    {
                        this.challengeCheat.Show(currentDialog.challenge);
                    }

                    break;
                }
            }
            this.lastChallenge = currentDialog.challenge;
        }

        /// <summary>
        /// Without either Shift key held, the click does nothing. With Shift, a dice challenge is
        /// first given every hero from the HeroManager as contributors, and then the response goes
        /// through HandleResponse as if it were enabled.
        /// </summary>
        public void HandleNotEnabledResponse(int index)
        {
            if (Input.GetKey(KeyCode.LeftShift) || 
                Input.GetKey(KeyCode.RightShift))
            {
                if (
                    Elrizo.Legends.Model.Metagame.MetagameManager
                        .instance.DialogManager.CurrentDialog.info.responses[index]
                        .challenge is DiceChallenge diceChallenge)
                {
                    diceChallenge.heroesContributing = 
                        Elrizo.Legends.Model.Metagame.MetagameManager
                            .instance.HeroManager.GetAllHeroes().ToList<Hero>();
                }
                this.HandleResponse(index);
            }
        }

        /// <summary>
        /// Unless justOpenThisWindow is set, the UI manager is notified before ShowDialog runs.
        /// </summary>
        public void OpenWindow(bool justOpenThisWindow = false)
        {
            if (!justOpenThisWindow)
            {
                Elrizo.Legends.Utils
                    .MonoSingleton<Elrizo.Legends.View.Map.Screens.UIManager>.Instance.OnShowWindow(this);
            }
            this.ShowDialog();
        }

        public void CloseWindow(bool justCloseThisWindow = false)
        {
            if (!justCloseThisWindow)
            {
                Elrizo.Legends.Utils.
                    MonoSingleton<Elrizo.Legends.View.Map.Screens.UIManager>.Instance.OnHideWindow(this);
            }
            this.HideDialog();
        }

        public bool IsWindowOpen()
        {
            // The comparison is exact, so during a fade the alpha is below 1 and the window
            // reports closed until it is fully shown.
            return this.dialogCanvasGroup.alpha == 1f;
        }

        public bool IsInteractable
        {
            get
            {
                return _isInteractable;
            }
            // Uses the first CanvasGroup on this object or its children and sets both raycast
            // blocking and interactability. Without a group, only the stored flag changes, and the
            // getter returns that flag.
            set
            {
                CanvasGroup componentInChildren = 
                    base.GetComponentInChildren<CanvasGroup>();
                
                if (componentInChildren != null)
                {
                    componentInChildren.blocksRaycasts = value;
                    componentInChildren.interactable = value;
                }

                _isInteractable = value;
            }
        }

        public GameObject FirstSelected
        {
            get
            {
                return this.firstSelected;
            }
            set
            {
                this.firstSelected = value;
            }
        }
        
        public UnityEngine.Canvas mapInventoryCanvas;

        public Transform mapDialogTexts;

        public DialogOnMapConfig mapConfig;
        /// <summary>
        /// The challenge most recently passed to the cheat panels, compared against the current one
        /// on each refresh.
        /// </summary>
        protected Elrizo.Legends.Model.Metagame.Dialogs.Challenges.Challenge lastChallenge;
        public DialogChallengeCheatViewComponent challengeCheat;
        public DialogDiceChallengeCheatViewComponent diceChallengeCheat;
        public DialogRewardChallengeCheatViewComponent rewardChallengeCheat;
        public GameObject descriptionBallon;
        public Sprite defaultEventIcon;
        /// <summary>
        /// Icons are looked up by name for both the description balloon and item challenges, with
        /// defaultEventIcon passed as the second argument.
        /// </summary>
        public SpriteListAsset itemIconsDB;
        public Sprite gloriousFrame;
        public Sprite doomFrame;
        
        private bool _isInteractable;
        
        public GameObject firstSelected;
    }
}
