/*
 * Runs a Unity window for changing a party: the team bar holds the current heroes (null entries
 * are empty slots), and a second bar holds recruit candidates. SetupUITeamManage must run before
 * OpenWindow, because it fills both bars and snapshots the team that opening and closing then
 * read. Opening picks recruit mode when fewer than four team heroes are non-null, otherwise
 * replace mode. Selecting portraits fills the left or right detail panels, and a coroutine moves
 * the selectors one frame later. Replacing swaps the two selected heroes between the lists and
 * rebuilds both bars. Hiding writes the non-null team back into the hero manager's list and
 * reports the old and new lists to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Coffee.UIEffects;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.AdventureMetagame;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.TeamManage
{
    public class UITeamManage : MonoBehaviour, IUIWindow
    {
        /// <summary>
        /// Bar showing the current team; its portraits are rebuilt from teamHeroes each time the
        /// team changes.
        /// </summary>
        public TeamManageHeroBarComponent heroBar;
        /// <summary>
        /// Bar showing the recruit candidates held in toRecluteHeroes.
        /// </summary>
        public TeamManageHeroBarComponent toRecluteHeroBar;
        public GameObject mainPanel;

        /// <summary>
        /// Left panels show the hero picked in the team bar; right panels show the hero picked in
        /// the candidate bar.
        /// </summary>
        public UIHeroManageLeftPanel leftCharacter;
        public UIHeroManageRightPanel leftCharacterSkills;
        public UIHeroManageLeftPanel rightCharacter;
        public UIHeroManageRightPanel rightCharacterSkills;

        public Transform leftSelector;
        public Transform rightSelector;
        /// <summary>
        /// A null selection means an empty team slot or candidate entry is selected, and the panel
        /// shows its empty-slot placeholder.
        /// </summary>
        private Hero leftHeroSelected;
        private Hero rightHeroSelected;

        public Button replaceButton;
        public Button recruitButton;
        public Button doneButton;

        public GameObject emptySlotLeft;
        public GameObject emptySlotRight;

        /// <summary>
        /// Can contain null entries for empty slots; the count of non-null entries against four
        /// decides recruit or replace mode.
        /// </summary>
        private List<Hero> teamHeroes = new List<Hero>();
        /// <summary>
        /// Snapshot of the team taken at setup; CloseWindow compares it with teamHeroes to decide
        /// whether a confirmation dialog is needed.
        /// </summary>
        private List<Hero> beforeHeroesList = new List<Hero>();

        private CanvasGroup canvasGroup;

        public GameObject content;

        private Animator animator;
        /// <summary>
        /// Holds the list reference passed to setup, so ReplaceButtonOnClick and HideUITeamManage
        /// change the caller's list in place.
        /// </summary>
        private List<Hero> toRecluteHeroes;
        /// <summary>
        /// True in recruit mode; it changes where PopulateTeamHeroBar puts the left selector, and
        /// CloseWindow resets it.
        /// </summary>
        private bool recluting;

        /// <summary>
        /// Called from HideUITeamManage with the hero manager's list before and after the team is
        /// written back.
        /// </summary>
        private Action<List<Hero>, List<Hero>> onCompleteAction;
        public TextMeshProUGUI title;
        public GameObject shadowBackdrop;
        private bool showSwapImageOverHeroPortrait = true;
        public GameObject highlightPortrait;

        private void Awake()
        {
            // Starting fully transparent makes IsWindowOpen report false until OpenUITeamManage
            // fades the group in.
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;

            // Registers under "map_team_manage" so that showing the window hides the heroes bar
            // and inventory. Those two come back on hide only if no AdventureMetagameManager
            // existed when Awake ran; otherwise the hide list is empty.
            MonoSingleton<UIManager>.Instance.RegisterWindow("map_team_manage",
                this, isVisibleOnStart: false, mustBlockWorldInput: true,
                visibilityMatrix: new UIManager.WindowsVisibilityMatrix
                {
                    onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
                    {
                        new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                            "map_heroes_bar",
                            new UIManager.WindowsVisibilityMatrixDef(false, false)),
                        new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                            "map_inventory",
                            new UIManager.WindowsVisibilityMatrixDef(false, false))
                    },
                    onHideWindow = FindObjectOfType<AdventureMetagameManager>() == null
                        ? new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
                        {
                            new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                                "map_heroes_bar",
                                new UIManager.WindowsVisibilityMatrixDef(true, true)),
                            new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>(
                                "map_inventory",
                                new UIManager.WindowsVisibilityMatrixDef(true, true))
                        }
                        : new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
                });
            animator = GetComponent<Animator>();
        }

        private void Start()
        {
        }

        /// <summary>
        /// Adds one portrait per teamHeroes entry and places the selector and shadow backdrop.
        /// During SetupUITeamManage this runs before beforeHeroesList is refreshed, so the
        /// navigation check below sees the previous snapshot.
        /// </summary>
        private void PopulateTeamHeroBar(Hero justRecluted = null)
        {
            MapHeroBarPortraitComponent recentlyAdded = null;
            for (var t = 0; t < teamHeroes.Count; t++)
            {
                recentlyAdded = heroBar.AddHero(teamHeroes[t], true);
                // Only the first team entry is forced to the front of the bar; the rest keep the
                // order the bar appends them in.
                if (t == 0)
                {
                    recentlyAdded.transform.SetAsFirstSibling();
                }
            }

            // In recruit mode, swap icons are hidden on every portrait, and the backdrop and
            // selector are placed around the portrait of justRecluted when one is found.
            if (recluting)
            {
                MapHeroBarPortraitComponent justReclutedPortrait = null;
                foreach (Transform child in heroBar.contentTransform.GetChildren(false))
                {
                    var portrait = child.gameObject.GetComponent<MapHeroBarPortraitComponent>();
                    if (justRecluted != null && portrait != null && portrait.Hero == justRecluted)
                    {
                        justReclutedPortrait = child.gameObject.GetComponent<MapHeroBarPortraitComponent>();
                    }

                    if (portrait != null)
                    {
                        portrait.SetVisibilitySwapImage(false);
                    }
                }


                if (justReclutedPortrait != null)
                {
                    var siblingIndex = justReclutedPortrait.transform.GetSiblingIndex();
                    // The backdrop goes one index before the recruited portrait; with that
                    // portrait at index 3 the backdrop moves to 2, and the selector then takes the
                    // backdrop's index.
                    shadowBackdrop.transform.SetSiblingIndex(siblingIndex - 1);
                    leftSelector.transform.SetSiblingIndex(shadowBackdrop.transform.GetSiblingIndex());
                }
            }
            else
            {
                // Outside recruit mode the selector sits directly after the backdrop.
                leftSelector.transform.SetSiblingIndex(shadowBackdrop.transform.GetSiblingIndex() + 1);
            }


            var portraits = heroBar.contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>();

            var beforeNotEmpty = beforeHeroesList.Count(p => p != null);
            var notEmpty = portraits.Count(p => p.Hero != null);
            // True when the snapshot had one to three heroes or the bar shows fewer than four; an
            // empty snapshot (zero) does not count. With four in both, this is false.
            var allTeamPortraits = (beforeNotEmpty > 0 && beforeNotEmpty < 4) || notEmpty < 4;

            for (int i = 0; i < portraits.Length; i++)
            {
                var portrait = portraits[i];
                // When true, every portrait gets no navigation; when false, only the first is cut
                // off and the others navigate automatically.
                if (allTeamPortraits)
                {
                    portrait.GetComponent<Selectable>().navigation = new Navigation() {mode = Navigation.Mode.None};
                }
                else if (i == 0)
                {
                    portrait.GetComponent<Selectable>().navigation =
                        new Navigation() {mode = Navigation.Mode.None};
                }
                else
                {
                    portrait.GetComponent<Selectable>().navigation = new Navigation()
                        {mode = Navigation.Mode.Automatic};
                }
            }
        }

        /// <summary>
        /// A null argument keeps the previous candidate list, which lets ReplaceButtonOnClick
        /// redraw after changing that list in place.
        /// </summary>
        private void PopulateToRecluteHeroBar(List<Hero> newMembers)
        {
            if (newMembers != null)
            {
                toRecluteHeroes = newMembers;
            }

            foreach (var member in toRecluteHeroes)
            {
                toRecluteHeroBar.AddHero(member, isAlreadyTeamUnit: false)
                    .SetVisibilitySwapImage(false);
            }
        }


        /// <summary>
        /// Forcing the rect update first makes the last-portrait lookup use current layout. Both
        /// bars must already hold a portrait, since the returned one is dereferenced.
        /// </summary>
        private void SelectFirstHeroesInBars()
        {
            heroBar.contentTransform.GetComponent<RectTransform>().ForceUpdateRectTransforms();

            // The left side starts on the team bar's last portrait and the right side on the
            // candidate bar's first.
            var heroPortrait = heroBar.GetLastHeroPortraitInHeroBar();
            SelectedHeroPortrait(heroPortrait.Hero, heroPortrait, true);

            heroPortrait = toRecluteHeroBar.GetFirstHeroPortraitInHeroBar();
            SelectedHeroPortrait(heroPortrait.Hero, heroPortrait, false);
        }

        /// <summary>
        /// Returns the first portrait whose hero equals selectedHero, or null if none matches; a
        /// null hero matches the first empty-slot portrait.
        /// </summary>
        private MapHeroBarPortraitComponent GetPortraitFromSelectedHero(
            TeamManageHeroBarComponent bar, Hero selectedHero)
        {
            foreach (Transform child in bar.contentTransform.GetChildren(false))
            {
                var portrait = child.GetComponent<MapHeroBarPortraitComponent>();
                if (portrait != null && portrait.Hero == selectedHero)
                {
                    return portrait;
                }
            }

            return null;
        }


        /// <summary>
        /// Reads mainPanel, whereas IsWindowOpen reads the canvas alpha; the two differ during the
        /// fade and after HideUITeamManage.
        /// </summary>
        public bool IsShowing()
        {
            return mainPanel.activeSelf;
        }

        public void SetupUITeamManage(string title, List<Hero> newMembers,
            Action<List<Hero>, List<Hero>> onCompleteAction)
        {
            this.onCompleteAction = onCompleteAction;
            leftHeroSelected = null;
            rightHeroSelected = null;
            PopulateToRecluteHeroBar(newMembers);
            // teamHeroes is then rebuilt from the portraits the team bar holds after population,
            // so it matches the bar's order and slots.
            PopulateTeamHeroBar();
            teamHeroes.Clear();
            var components = heroBar.contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>();
            foreach (var mapHeroBarPortraitComponent in components)
            {
                teamHeroes.Add(mapHeroBarPortraitComponent.Hero);
            }

            beforeHeroesList.Clear();
            beforeHeroesList.AddRange(teamHeroes);

            // With no empty slot the done button reads BUTTON_CLOSE; with any null slot it reads
            // BUTTON_CONFIRM.
            if (teamHeroes.Where(hero => hero == null).ToList().Count == 0)
            {
                doneButton.GetComponentInChildren<TextMeshProUGUI>().SetLocalizableText("BUTTON_CLOSE");
            }
            else
            {
                doneButton.GetComponentInChildren<TextMeshProUGUI>().SetLocalizableText("BUTTON_CONFIRM");
            }
        }

        /// <summary>
        /// Fades the canvas group to full opacity over 0.3 seconds and selects the default
        /// portraits on both sides.
        /// </summary>
        private void OpenUITeamManage()
        {
            content.SetActive(true);
            DOTweenModuleUI.DOFade(canvasGroup, 1f, 0.3f);
            mainPanel.SetActive(true);

            SelectFirstHeroesInBars();

            var notNullableHeroes = teamHeroes.Count(hero => hero != null);
            // Recruit mode when fewer than four heroes are non-null. With two heroes, the backdrop
            // moves to sibling index 3 and the selector takes that index.
            if (notNullableHeroes < 4)
            {
                SetButtonsStatusToRecruit();
                foreach (Transform child in heroBar.contentTransform.GetChildren(false))
                {
                    var portrait = child.gameObject.GetComponent<MapHeroBarPortraitComponent>();
                    if (portrait != null)
                    {
                        portrait.SetVisibilitySwapImage(false);
                    }
                }

                shadowBackdrop.transform.SetSiblingIndex(notNullableHeroes + 1);
                leftSelector.transform.SetSiblingIndex(shadowBackdrop.transform.GetSiblingIndex());
            }
            else
            {
                SetButtonsStatusToReplace();
                // In replace mode the first active portrait is moved to the front, and the
                // selector sits after the backdrop.
                heroBar.contentTransform.GetComponentsInChildren<MapHeroBarPortraitComponent>(false)[0].transform
                    .SetAsFirstSibling();
                leftSelector.transform.SetSiblingIndex(shadowBackdrop.transform.GetSiblingIndex() + 1);
            }
        }

        /// <summary>
        /// Hides the replace button and makes recruit the focused button. The done button is
        /// disabled when the current adventure id starts with "tutorial"; otherwise it is usable
        /// but unhighlighted.
        /// </summary>
        private void SetButtonsStatusToRecruit()
        {
            recluting = true;
            replaceButton.gameObject.SetActive(false);
            replaceButton.interactable = false;
            replaceButton.GetComponent<UIShiny>().enabled = false;
            replaceButton.GetComponent<ButtonStatesBehavior>().enabled = false;

            recruitButton.gameObject.SetActive(true);
            recruitButton.interactable = true;
            recruitButton.GetComponent<UIShiny>().enabled = true;
            recruitButton.GetComponent<ButtonStatesBehavior>().enabled = true;
            recruitButton.Select();
            // firstSelected is what the FirstSelected property reports, so it follows whichever
            // button currently has focus.
            firstSelected = recruitButton.gameObject;

            doneButton.gameObject.SetActive(true);

            if (MetagameManager.instance.GameManager.CurrentAdventure.StartsWith("tutorial"))
            {
                doneButton.interactable = false;
                doneButton.GetComponent<UIShiny>().enabled = false;
                doneButton.GetComponent<ButtonStatesBehavior>().enabled = false;
            }
            else
            {
                doneButton.interactable = true;
                doneButton.GetComponent<UIShiny>().enabled = false;
                doneButton.GetComponent<ButtonStatesBehavior>().enabled = true;
            }
        }

        /// <summary>
        /// Mirror of recruit mode: replace is shown and focused, recruit is hidden, and done is
        /// always usable.
        /// </summary>
        private void SetButtonsStatusToReplace()
        {
            recluting = false;
            replaceButton.gameObject.SetActive(true);
            replaceButton.interactable = true;
            replaceButton.GetComponent<UIShiny>().enabled = true;
            replaceButton.GetComponent<ButtonStatesBehavior>().enabled = true;
            replaceButton.Select();
            firstSelected = replaceButton.gameObject;

            recruitButton.gameObject.SetActive(false);
            recruitButton.interactable = false;
            recruitButton.GetComponent<UIShiny>().enabled = false;
            recruitButton.GetComponent<ButtonStatesBehavior>().enabled = false;

            doneButton.gameObject.SetActive(true);
            doneButton.interactable = true;
            doneButton.GetComponent<UIShiny>().enabled = false;
            doneButton.GetComponent<ButtonStatesBehavior>().enabled = true;
        }

        /// <summary>
        /// Clears both bars except the selector and backdrop objects, which are kept by exact name
        /// and reused across rebuilds.
        /// </summary>
        private void DeletePortraitsFromHeroesBar()
        {
            foreach (Transform child in toRecluteHeroBar.contentTransform.GetChildren(false))
            {
                if (child.gameObject.name != "Selector" &&
                    child.gameObject.name != "HighlightTargetPortraitBackdrop")
                {
                    Destroy(child.gameObject);
                }
            }

            foreach (Transform child in heroBar.contentTransform.GetChildren(false))
            {
                if (child.gameObject.name != "Selector" && child.gameObject.name != "HighlightTargetPortraitBackdrop")
                {
                    Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Besides this notification, CloseWindow and CheckIfRecruited also call OnHideWindow when
        /// justCloseThisWindow is false.
        /// </summary>
        private void HideUITeamManage()
        {
            MonoSingleton<UIManager>.Instance.OnHideWindow(this);
            mainPanel.SetActive(false);
            DeletePortraitsFromHeroesBar();
            leftHeroSelected = null;
            rightHeroSelected = null;

            // Empty entries left in the candidate list by swaps are dropped.
            toRecluteHeroes.RemoveAll(hero => hero == null);
            var heroes = MetagameManager.instance.HeroManager.GetAllHeroes();
            // oldHeroes is a copy taken before the list returned by GetAllHeroes is cleared and
            // refilled with the non-null team heroes in bar order.
            var oldHeroes = heroes.ToList();

            heroes.Clear();
            heroes.AddRange(teamHeroes.Select(h => h).Where(h => h != null).ToList());
            var newHeroes = heroes.ToList();

            onCompleteAction?.Invoke(oldHeroes, newHeroes);

            content.SetActive(false);
            // Zero alpha makes IsWindowOpen false, and the group stops taking input.
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }


        public void Initialize()
        {
        }


        /// <summary>
        /// isAlreadyTeamUnit chooses the side: true drives the left panels and leftHeroSelected,
        /// false drives the right ones.
        /// </summary>
        public void SelectedHeroPortrait(Hero hero, MapHeroBarPortraitComponent portraitComponent,
            bool isAlreadyTeamUnit)
        {
            if (isAlreadyTeamUnit)
            {
                leftHeroSelected = hero;
                if (hero != null)
                {
                    // A real hero shows every child of the panel and hides the placeholder; a null
                    // hero does the opposite.
                    foreach (Transform child in leftCharacter.transform.GetChildren(false))
                    {
                        child.gameObject.SetActive(true);
                    }

                    emptySlotLeft.SetActive(false);
                    leftCharacter.SetupHeroData(hero, portraitComponent, true);
                    leftCharacterSkills.Init();
                    leftCharacterSkills.SetupHeroData(hero, portraitComponent, true);
                }
                else
                {
                    foreach (Transform child in leftCharacter.transform.GetChildren(false))
                    {
                        child.gameObject.SetActive(false);
                    }

                    emptySlotLeft.SetActive(true);
                }

                // Restarts the side's opening animation from time zero on the default layer, even
                // if it is already playing.
                animator.Play("OpeningLeft", -1, 0);
            }
            else
            {
                rightHeroSelected = hero;
                if (hero != null)
                {
                    foreach (Transform child in rightCharacter.transform.GetChildren(false))
                    {
                        child.gameObject.SetActive(true);
                    }

                    emptySlotRight.SetActive(false);
                    rightCharacter.SetupHeroData(hero, portraitComponent, true);
                    rightCharacterSkills.Init();
                    rightCharacterSkills.SetupHeroData(hero, portraitComponent, true);
                    {
                        // Loads the audio group named by the selected candidate's unit sound
                        // config, skipping a null asset id.
                        Unit hero1 = hero.dummyUnit;
                        var dynamicGroupAssetId = hero1.unitDefinition.soundConfig.assetId;
                        if (null != dynamicGroupAssetId)
                        {
                            MonoSingleton<AudioController>.Instance.LoadDynamicGroupAsset(dynamicGroupAssetId);
                        }
                    }
                }
                else
                {
                    foreach (Transform child in rightCharacter.transform.GetChildren(false))
                    {
                        child.gameObject.SetActive(false);
                    }

                    emptySlotRight.SetActive(true);
                }


                animator.Play("OpeningRight", -1, 0);
            }

            // Selectors are positioned a frame later in AnimateSelectors rather than here.
            StartCoroutine(AnimateSelectors());
        }

        /// <summary>
        /// Waits one frame so the bars' layout positions are current before the selectors copy
        /// them.
        /// </summary>
        private IEnumerator AnimateSelectors()
        {
            yield return null;
            foreach (Transform child in heroBar.contentTransform.GetChildren(false))
            {
                var portrait = child.GetComponent<MapHeroBarPortraitComponent>();
                // Matching is by hero, so a null left selection matches empty-slot portraits.
                if (portrait != null && portrait.Hero == leftHeroSelected)
                {
                    leftSelector.GetComponent<RectTransform>().anchoredPosition =
                        portrait.GetComponent<RectTransform>().anchoredPosition;
                    leftSelector.gameObject.SetActive(true);
                    // The first matching empty slot wins; for a real hero the loop continues and
                    // the last match sets the position.
                    if (portrait.Hero == null)
                    {
                        break;
                    }
                }
            }

            foreach (Transform child in toRecluteHeroBar.contentTransform.GetChildren(false))
            {
                var portrait = child.GetComponent<MapHeroBarPortraitComponent>();
                if (portrait != null && portrait.Hero == rightHeroSelected)
                {
                    // The right selector uses world position, unlike the left one, which copies
                    // anchoredPosition.
                    rightSelector.transform.position = portrait.transform.position;
                    rightSelector.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Swaps the two selected heroes across the lists. Example: team [A,B,null], candidates
        /// [C], left null, right C gives team [A,B,C] and candidates [null]; left becomes C and
        /// right becomes null.
        /// </summary>
        public void ReplaceButtonOnClick()
        {
            showSwapImageOverHeroPortrait = false;
            ReplaceHeroInTeamManageBar(teamHeroes, leftHeroSelected, rightHeroSelected);
            ReplaceHeroInTeamManageBar(toRecluteHeroes, rightHeroSelected, leftHeroSelected);

            var temp = leftHeroSelected;
            leftHeroSelected = rightHeroSelected;
            rightHeroSelected = temp;


            DeletePortraitsFromHeroesBar();
            PopulateToRecluteHeroBar(null);
            // Passing the new left hero lets recruit mode place the backdrop and selector at that
            // hero's portrait.
            PopulateTeamHeroBar(leftHeroSelected);

            var leftPortrait = GetPortraitFromSelectedHero(heroBar, leftHeroSelected);
            SelectedHeroPortrait(leftHeroSelected, leftPortrait, true);
            // Requires a portrait for the new left hero in the rebuilt team bar, since it is
            // dereferenced.
            leftPortrait.Flash();
            leftPortrait.SetVisibilitySwapImage(false);

            var rightPortrait = GetPortraitFromSelectedHero(toRecluteHeroBar, rightHeroSelected);
            SelectedHeroPortrait(rightHeroSelected, rightPortrait, false);

            AnimateSelectors();

            // Plays the selection sound on the hero that just moved into the team, if it has a
            // dummy unit.
            leftHeroSelected?.dummyUnit?.PlaySound("selectHero");


            // Highlight moves from the replace button to the done button after a swap.
            replaceButton.GetComponent<UIShiny>().enabled = false;
            doneButton.GetComponent<UIShiny>().enabled = true;

            // temp holds the previous left selection; null means an empty slot was filled. Replace
            // is then hidden, recruit is shown but inert, and done takes focus.
            if (temp == null)
            {
                replaceButton.gameObject.SetActive(false);
                replaceButton.interactable = false;
                replaceButton.GetComponent<UIShiny>().enabled = false;
                replaceButton.GetComponent<ButtonStatesBehavior>().enabled = false;

                //We have to player in the left hard slot, we recluted someone so we want to add it
                recruitButton.gameObject.SetActive(true);
                recruitButton.interactable = false;
                recruitButton.GetComponent<UIShiny>().enabled = false;
                recruitButton.GetComponent<ButtonStatesBehavior>().enabled = false;

                doneButton.gameObject.SetActive(true);
                doneButton.interactable = true;
                doneButton.GetComponent<UIShiny>().enabled = true;
                doneButton.GetComponent<ButtonStatesBehavior>().enabled = true;
                doneButton.Select();
                firstSelected = doneButton.gameObject;
            }

            // Hides the swap icon on every team-bar portrait after the rebuild.
            heroBar.GetComponentsInChildren<MapHeroBarPortraitComponent>().ForEach(portrait =>
            {
                portrait.SetVisibilitySwapImage(false);
            });

            animator.Play("Opening", -1, 0);
        }

        /// <summary>
        /// IndexOf uses equality, so a null original fills the first empty slot. If original is
        /// absent, the replacement is appended instead.
        /// </summary>
        public void ReplaceHeroInTeamManageBar(List<Hero> heroesList, Hero original, Hero replacement)
        {
            var index = heroesList.IndexOf(original);
            if (index >= 0)
            {
                heroesList[index] = replacement;
            }
            else
            {
                heroesList.Add(replacement);
            }
        }

        public void OpenWindow(bool justOpenThisWindow = false)
        {
            {
                // Turns off the life-loss and life-gain particles on every lifebar effect in the
                // scene before the window appears.
                var list = FindObjectsOfType<VFXManagerForLifebar>();

                if (list != null)
                    list.ForEach(l =>
                    {
                        l.loseLifeParticle.SetActive(false);
                        l.gainLifeParticle.SetActive(false);
                    });
            }
            // Both selectors stay hidden until AnimateSelectors places them on their portraits.
            leftSelector.gameObject.SetActive(false);
            rightSelector.gameObject.SetActive(false);
            highlightPortrait.gameObject.SetActive(true);
            // justOpenThisWindow skips telling the UIManager, so the visibility matrix for other
            // windows is not applied.
            if (!justOpenThisWindow)
            {
                MonoSingleton<UIManager>.Instance.OnShowWindow(this);
            }
            OpenUITeamManage();
        }

        public void CloseWindow(bool justCloseThisWindow = false)
        {
            // Heroes from the setup snapshot that are no longer in the team. Example: before
            // [A,B,C,D] and now [A,B,C,E] gives [D]; with no empty slot the window closes without
            // a dialog.
            var addedHeroes = beforeHeroesList.Except(teamHeroes).ToList();
            var allHeroesNotEmpty = teamHeroes.Where(hero => hero == null).ToList().Count == 0;
            if (addedHeroes.Any() & allHeroesNotEmpty)
            {
                if (!justCloseThisWindow)
                {
                    MonoSingleton<UIManager>.Instance.OnHideWindow(this);
                }
                HideUITeamManage();
            }
            else if (MetagameManager.instance.GameManager.CurrentAdventure.StartsWith("tutorial"))
            {
                if (!justCloseThisWindow)
                {
                    MonoSingleton<UIManager>.Instance.OnHideWindow(this);
                }
                HideUITeamManage();
            }
            else
            {
                var confirmMessage = LocalizationManager.instance.LocalizeString(
                    "HERO_RECRUIT_NO_RECRUITED_CONFIRM");
                var emptySlotMessage =
                    LocalizationManager.instance.LocalizeString("HERO_RECRUIT_SLOT_EMPTY_CONFIRM");
                // The dialog text depends on the slots: confirmMessage when every slot is filled,
                // and the empty-slot message otherwise.
                StartCoroutine(CheckIfRecruited(justCloseThisWindow,
                    allHeroesNotEmpty ? confirmMessage : emptySlotMessage));
            }

            // These resets run at once, even while the confirmation dialog is still pending.
            showSwapImageOverHeroPortrait = true;
            recluting = false;
        }

        /// <summary>
        /// Polls the modal result every frame until it has a value.
        /// </summary>
        private IEnumerator CheckIfRecruited(bool justCloseThisWindow, string text)
        {
            var yes = LocalizationManager.instance.LocalizeString("BUTTON_YES");
            var no = LocalizationManager.instance.LocalizeString("BUTTON_NO");

            UISimpleModalDialog.SimpeModalDialogResult result = MonoSingleton<UISimpleModalDialog>.Instance
                .ShowSimpleModalDialog(text,
                    new string[] {yes, no}, null, new bool[2], -1);
            while (!result.value.HasValue)
            {
                yield return null;
            }

            // Index 0 is the yes button; any other answer leaves the window open unchanged.
            if (result.value.Value == 0)
            {
                if (!justCloseThisWindow)
                {
                    MonoSingleton<UIManager>.Instance.OnHideWindow(this);
                }

                HideUITeamManage();
            }
        }


        public bool IsWindowOpen()
        {
            // Nonzero alpha counts as open, so this turns true as soon as the fade-in starts.
            return canvasGroup.alpha != 0;
        }

        private bool _isInteractable;

        /// <summary>
        /// The getter returns the last value set here, not the CanvasGroup's current flags, which
        /// HideUITeamManage also writes directly.
        /// </summary>
        public bool IsInteractable
        {
            get { return _isInteractable; }

            set
            {
                var component = GetComponent<CanvasGroup>();

                component.blocksRaycasts = value;
                component.interactable = value;

                _isInteractable = value;
            }
        }

        /// <summary>
        /// Assigned by the button-mode methods and ReplaceButtonOnClick to the button they focus.
        /// </summary>
        public GameObject firstSelected;

        public GameObject FirstSelected
        {
            get { return firstSelected; }
            set { firstSelected = value; }
        }
    }
}
