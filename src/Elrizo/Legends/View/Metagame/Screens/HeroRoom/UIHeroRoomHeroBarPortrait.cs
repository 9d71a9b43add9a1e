/*
 * Shows one hero portrait with its image, XP bar, banner, localized name, and border, lock and
 * ranked-up variants, and reports clicks through clicked with its hero id and itself. SetHero is
 * the entry point that fills every part from the hero id; the other members each change one state.
 * Optional parts are null-checked so the same component serves prefabs that lack them. Selection
 * is only a stored flag here; visible focus comes from selecting the button through the
 * EventSystem.
 */
using System;
using System.Collections;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Metagame.Screens.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.HeroRoom {

public class UIHeroRoomHeroBarPortrait : MonoBehaviour {
    [SerializeField]
    private Image image;
    [SerializeField]
    private Image flashImage;
    [SerializeField]
    private Image selected;

    private string heroId;
    public Action<string, UIHeroRoomHeroBarPortrait> clicked;

    private Tweener flashTween; 

    private Material originalMaterial;
    [SerializeField]
    private Material disabledMaterial;

    private bool portraitEnabled;

    [SerializeField]
    private GameObject borderLegend;
    [SerializeField]
    private GameObject borderCompanion;

    [SerializeField]
    private UIHeroRoomSmallXPBar xpBar;

    [SerializeField]
    private Image bannerImage;
    [SerializeField]
    private TextMeshProUGUI heroNameText;

    [SerializeField]
    private VariantGOActivator kindVariantGoActivator;

    [SerializeField]
    private VariantGOActivator stateVariantGOActivator;

    [SerializeField]
    private VariantGOActivator rankedUpVariantGOActivator;

    public GameObject lockedImage;

    private bool isSelected;

    public void SetHero(string heroId, Sprite portrait, bool isLocked = false) {
        // The lock overlay and the id are set even for a null id, so an emptied slot loses both.
        SetAsLocked(isLocked);

        this.heroId = heroId;
        // A null id only empties the slot; the parts below need a hero.
        if (heroId == null) return;

        image.sprite = portrait;

        if (xpBar != null) {
            xpBar.Show(heroId);
        }

        if (bannerImage != null) {
            Sprite banner = DataHelper.LoadHeroBanner(heroId);
            if (banner != null) {
                bannerImage.sprite = banner;
                bannerImage.gameObject.SetActive(true);
            } else {
                // Without a banner for this hero the banner image is hidden rather than left
                // showing a stale sprite; a later hero with a banner shows it again.
                bannerImage.gameObject.SetActive(false);
            }
        }

        if (heroNameText != null) {
            // Unknown ids leave the name text as it was.
            var definition = UnityDefinitionsParser.instance.DefinitionsByUnique.GetValueOrDefault(heroId, null);
            if (definition != null) {
                string localizationKey = Localization.LocalizationHelper.UnitNameKey(definition.name);
                LocalizationComponent.SetLocalizableText(heroNameText, localizationKey);
            }
        }

        // Uses the stored id, so it must run after the id is assigned.
        CheckRankedUpState();
    }

    public string HeroId => this.heroId;

    public void OnClick() {
        // Sends the stored id, which is null for an emptied slot.
        clicked?.Invoke(this.heroId, this);
    }

    public void Flash() {
        // A new tween is made only when none is playing; yoyo over 2 loops takes the flash image
        // to white and back. A call while it plays restarts the existing tween instead of stacking
        // a second one.
        if (flashTween == null || !flashTween.IsPlaying()) {
            flashTween = flashImage.DOColor(Color.white, .2f).SetLoops(2, LoopType.Yoyo);
        } else {
            flashTween.Restart();
        }
    }

    /// <summary>
    /// Only records the flag read by IsSelected; nothing visual changes here.
    /// </summary>
    public void SetSelected(bool selected) {
        isSelected = selected;
    }

    public void SetPreSelected(bool preSelected) {
        if (preSelected) {
            // Selection goes through the EventSystem and is deferred to the end of the frame.
            StartCoroutine(DelaySelect(GetComponent<UnityEngine.UI.Button>().gameObject));
        }
    }

    private IEnumerator DelaySelect(GameObject select) {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(select);
    }

    public bool IsSelected() {
        return isSelected;
    }

    public void SetPortraitEnabled(bool enabled) {
        // The material to restore is captured only on an enabled-to-disabled switch. Calls true,
        // false, true restore the material the image had at the false call. portraitEnabled starts
        // false, so before the first such switch originalMaterial is still null and enabling
        // assigns null.
        if (portraitEnabled && !enabled) {
            originalMaterial = image.material;
        }

        portraitEnabled = enabled;

        image.material = enabled ? originalMaterial : disabledMaterial;
    }

    public bool IsLegend {
        set {
            // When a variant activator is present, it replaces the two border objects.
            if (kindVariantGoActivator != null) {
                kindVariantGoActivator.SetVariant(value ? "Legend" : "Companion");
            }
            else {
                borderLegend.SetActive(value);
                borderCompanion.SetActive(!value);
            }
        }
    }

    public bool IsLocked {
        set {
            // Has no effect unless the state activator is assigned; locking also greys the
            // portrait through the disabled material.
            if (stateVariantGOActivator != null) {
                SetPortraitEnabled(!value);
                stateVariantGOActivator.SetVariant(value ? "Locked" : "Normal");
            }
        }
    }

    public void CheckRankedUpState() {
        if (rankedUpVariantGOActivator != null) {
            // Ranked up means the hero's level is above the last rank the player saw, e.g. level 4
            // with last seen 3.
            int level = MetagameManager.instance.Player.HeroRosterManager.GetHeroLevel(heroId);
            int lastSeen = MetagameManager.instance.Player.HeroRosterManager.GetHeroLastRankSeen(heroId);
            bool rankedUp = level > lastSeen;
            rankedUpVariantGOActivator.SetVariant(rankedUp ? "RankedUp" : "Normal");
        }
    }

    public void CHEATUpdatedHeroXP() {
        // Re-reads the hero's XP into the small bar for the current id.
        if (xpBar != null) {
            xpBar.Show(heroId);
        }
    }

    public void SetAsLocked(bool isLocked) {
        // Separate from IsLocked: this only toggles the lock overlay, not the material or the
        // state variant.
        if (lockedImage != null) {
            lockedImage.SetActive(isLocked);
        }
    }
}

}
