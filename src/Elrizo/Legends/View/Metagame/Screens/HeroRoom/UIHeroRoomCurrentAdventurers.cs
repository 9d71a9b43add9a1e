/*
 * Manages a fixed row of party slot portraits, filling, hiding and animating them by slot index. A
 * click on a portrait becomes an adventurerSelected call carrying that portrait's slot index and
 * hero id. Selection is held both here, as selectedSlot, and as a flag on each portrait, and
 * ForceSelect keeps the two in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.HeroRoom {

public class UIHeroRoomCurrentAdventurers : MonoBehaviour {
    [SerializeField]
    public List<UIHeroRoomHeroBarPortrait> portraits;
    public Action<int, string> adventurerSelected;
    public int selectedSlot = 0;

    void Awake() {
        for (int i = 0; i < portraits.Count; ++i) {
            // A per-iteration copy, so each click handler reports its own slot instead of the
            // shared loop variable's final value.
            int realIndex = i;
            var portrait = portraits[i];
            portrait.clicked = (heroId, thePortrait) => { PortraitSelected(realIndex, heroId, portrait); };
        }
    }

    public void SetHero(int index, string heroId, Sprite image, bool play = false, bool isLocked = false) {
        var portrait = portraits[index];
        // A null id still goes through the portrait so its stored id and lock overlay are cleared,
        // and then the slot is hidden; a real hero is shown before setup.
        if(heroId == null) {
            portrait.SetHero(heroId, image, isLocked);
            portrait.gameObject.SetActive(false);
        } else {
            portrait.gameObject.SetActive(true);
            portrait.SetHero(heroId, image, isLocked);
        }
        

        if (play) {
            portrait.Flash();
        }
    }

    public void ShakePortrait(int index) {
        var portrait = portraits[index];
        // Completing any running tween first keeps repeated shakes from stacking offsets on the
        // portrait's position.
        portrait.transform.DOKill(true);
        portrait.transform.DOShakePosition(.37f, new Vector3(2, 0, 0), 20, 0, false, false);
    }

    public void ShowMessageTooltip(int index, string message) {
        var portrait = portraits[index];
        portrait.GetComponentInChildren<ComingSoonTooltip>(true).Show(message);
    }

    public void PunchPortrait(int index, float delay) {
        var portrait = portraits[index];
        // Finishing earlier tweens first means the punch starts from the portrait's resting scale.
        portrait.transform.DOComplete();
        portrait.transform.DOPunchScale(new Vector3(0.2f, .2f, 0), .7f, 5, .35f).SetDelay(delay);
    }

    private void PortraitSelected(int index, string heroId, UIHeroRoomHeroBarPortrait portrait) {
        Debug.LogFormat("CurrentAdventured Selected: {0} - {1}", index, heroId);
        adventurerSelected?.Invoke(index, heroId);
    }

    public void ForceSelect(int index) {
        this.selectedSlot = index;
        var selectedPortrait = portraits[index];
        for(int i = 0; i < portraits.Count; ++i) {
            var portrait = portraits[i];
            portrait.SetSelected(index == i);
        }
    }

    /// <summary>
    /// Unlike ForceSelect, this leaves selectedSlot unchanged.
    /// </summary>
    public void SetCandidateState(int index, bool isCandidate, bool isPreSelected = false) {
        var portrait = portraits[index];
        portrait.SetSelected(isCandidate);
        portrait.SetPreSelected(isPreSelected);
    }
    
    public int SelectedSlot => this.selectedSlot;
    /// <summary>
    /// Null when the selected slot is empty.
    /// </summary>
    public string SelectedHero => portraits[this.selectedSlot].HeroId;

    public List<string> GetParty() {
        // One entry per slot in slot order, with null for empty slots.
        return this.portraits.Select(portrait => portrait.HeroId).ToList();
    }

    public void RefreshRankedUp() {
        foreach(var portrait in portraits) {
            portrait.CheckRankedUpState();
        }
    }
}

}
