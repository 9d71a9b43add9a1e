/*
 * Builds and drives a scrollable list of hero portraits: AdHero clones a hidden template for each
 * hero and Reset destroys the clones. A click on any portrait is passed on as heroClicked with the
 * hero id, and selection, enabled and locked states are pushed to portraits by id. LateUpdate
 * calls doneAction when Cancel is pressed while the list is fully visible and the parent hero room
 * reports its window open, unless the check is switched off while a hero detail is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Elrizo.Legends.Model.Metagame;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Elrizo.Legends.View.Metagame.Screens.HeroRoom {

public class UIHeroRoomHeroBar : MonoBehaviour {
    public Transform contentParent;
    public UIHeroRoomHeroBarPortrait portraitPrefab;
    private List<UIHeroRoomHeroBarPortrait> portraits = new List<UIHeroRoomHeroBarPortrait>();
    public Action<string> heroClicked;
    [SerializeField]
    private ScrollRect scroll;
    public CanvasGroup canvasGroup;
    public Action doneAction;

    public bool checkForCancelButton = true;

    public ScrollRectEnsureVisible scrollRectEnsureVisible;

    private UIHeroRoom heroRoom;

    public void Awake() {
        // The template stays hidden and out of the portraits list, so Reset never destroys it.
        this.portraitPrefab.gameObject.SetActive(false);
    }

    public void AdHero(string heroId, Sprite image, bool isLegend) {
        var newHero = Instantiate(portraitPrefab, contentParent);
        newHero.SetHero(heroId, image);
        newHero.clicked = ClickedPortrait;
        newHero.gameObject.SetActive(true);
        newHero.IsLegend = isLegend;
        // Portraits keep insertion order; index 0 is the one selected by default and the one
        // returned from SetupPortraitNavigation.
        portraits.Add(newHero);
    }

    /// <summary>
    /// Every portrait shares this handler, so only the hero id tells the clicks apart.
    /// </summary>
    private void ClickedPortrait(string heroId, UIHeroRoomHeroBarPortrait portrait) {
        Debug.LogFormat("Selected hero: " + heroId);
        heroClicked?.Invoke(heroId);
    }

    public void Reset() {
        portraits.ForEach(portrait => Destroy(portrait.gameObject));
        portraits.Clear();
    }

    public void SelectHero(string heroId) {
        foreach(var portrait in portraits) {
            portrait.SetSelected(heroId == portrait.HeroId);
        }
    }

    /// <summary>
    /// A portrait is enabled only when its id is in the list; an empty list disables every
    /// portrait.
    /// </summary>
    public void SetEnabledPortraits(List<string> enabledPortraits) {
        foreach(var portrait in portraits) {
            portrait.SetPortraitEnabled(enabledPortraits.Contains(portrait.HeroId));
        }
    }

    public void Refresh() {
        foreach(var portrait in portraits) {
            // Re-reads XP and ranked-up state for every portrait from the roster.
            portrait.CHEATUpdatedHeroXP();
            portrait.CheckRankedUpState();
        }
    }

    public void Recenter() {
        // 1 is the top of the vertical scroll range.
        scroll.verticalNormalizedPosition = 1f;
    }

    public void SetLocked(string heroId, bool locked) {
        // Matches the first portrait with that id; an unknown id does nothing.
        var internalPortrait = portraits.FirstOrDefault(barPortrait => barPortrait.HeroId == heroId);

        if (internalPortrait != null) {
            internalPortrait.IsLocked = locked;
        }
    }

    public void Start() {
        // IsWindowOpen dereferences heroRoom, so LateUpdate depends on this lookup having found a
        // UIHeroRoom parent.
        heroRoom = GetComponentInParent<UIHeroRoom>();
    }

    public void SetDefaultPortraitAsSelected() {
        // Needs at least one portrait. The selection is applied through the EventSystem at the end
        // of the frame.
        StartCoroutine(DelaySelect(portraits[0].gameObject));
    }

    private IEnumerator DelaySelect(GameObject select) {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(select);
    }

    public Button SetupPortraitNavigation(Selectable leftExit) {
        int portraitsPerColumn = portraits.Count / 4;

        for (int i=0; i< portraits.Count; ++i) {
            var portrait = portraits[i].GetComponent<Button>();

            // With focus-mode navigation, selecting a portrait scrolls the list to centre it.
            portrait.GetComponent<UIElementEventsHandler>().onSelect = () => {
                if (AppleTVFocusModeUtils.useFocusModeNavigation) {
                    scrollRectEnsureVisible?.CenterOnItem(portrait.GetComponent<RectTransform>());
                }
            };
        }

        return portraits[0].GetComponent<Button>();
    }

    private bool IsWindowOpen() {
        // Cancel only counts when the content is active, fully opaque and the hero room window is
        // open.
        return contentParent.gameObject.activeSelf 
            && canvasGroup.alpha == 1f
            && heroRoom.IsWindowOpen();
    }

    private void ActivateCancelButtonCheck() {
        checkForCancelButton = true;
    }

    public void LateUpdate() {
        if (IsWindowOpen()) {
            if (Input.GetButtonDown("Cancel")) {
                if (checkForCancelButton && doneAction != null) {
                    doneAction();
                }
            }
        }
    }

    /// <summary>
    /// Switching the check off is immediate. Switching it back on waits a frame, so a Cancel press
    /// that GetButtonDown still reports in that same frame does not also fire doneAction.
    /// </summary>
    public void SetCancelButtonCheck(bool showingHeroDetail) {
        if (showingHeroDetail) {
            checkForCancelButton = false;
            return;
        }

        StartCoroutine(NextFrameActivateCancelButtonCheck());
    }

    private IEnumerator NextFrameActivateCancelButtonCheck() {
        yield return null;
        ActivateCancelButtonCheck();
    }
}

}
