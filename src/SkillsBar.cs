/*
 * Drives a five-slot skill bar for the selected player unit. AddSkillsBar builds the slot objects
 * on its first call only. Every call stores a MatchSkillsBarUnit holding that unit's interactive
 * skills. SetSelectedUnit copies one unit's stored skills into the shared slots and hides the
 * unused ones. SetSelectedSkill keeps selection in step between the stored data and the slot
 * portraits, and falls back to slot 0 as the default skill. Hiding goes through SetVisibility,
 * which either toggles a Canvas or moves the object to y = 7000.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.Localization;
using Elrizo.Legends;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class will handle the logic of our skills bar component.
/// </summary>
public class SkillsBar : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the last instance to wake owns it; Start reads its skillInfo.
    /// </summary>
    public static SkillsBar InstSkill;
    [HideInInspector]
    public GameObject selectedBar;
    GameObject skillsBarParent;
    /// <summary>
    /// Filled by AddSkillsBar through Dictionary.Add, so adding the same unit twice throws unless
    /// Reset or RemoveSkillPortraits ran in between. The indexer lookups in SetSelectedUnit,
    /// GetSelectedSkillIcon and NotDefaultSkillSelected throw for units never added.
    /// </summary>
    public Dictionary<UnitViewComponent, MatchSkillsBarUnit> skillPerUnits = new Dictionary<UnitViewComponent, MatchSkillsBarUnit>();
    /// <summary>
    /// Five slot transforms shared by all units: index 0 is the default skill, and index i answers
    /// to SkillsButtons[i].
    /// </summary>
    public List<Transform> skillsList = new List<Transform>();
    /// <summary>
    /// Order matches slot order, so "Skill1" triggers slot 0.
    /// </summary>
    readonly static string[] SkillsButtons = { "Skill1", "Skill2", "Skill3", "Skill4", "Skill5" };
    GameObject itemsBarParent;
    public SkillInfo skillInfo;
    UnitController unitController;
    
	void Awake() {
		InstSkill = this;
	}

    // Use this for initialization
    void Start() {
        // When InstSkill is another instance, its tooltip panel is reused instead of loading a
        // second one.
        if (InstSkill.skillInfo != null) {
            skillInfo = InstSkill.skillInfo;
        }
        
        // With no panel assigned, one is loaded from the "scenario" bundle and kept inactive until
        // shown.
        if (skillInfo == null) {
            skillInfo = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "SkillInfo").transform).GetComponent<SkillInfo>();
            skillInfo.gameObject.SetActive(false);
        }
        // Needed by SetSelectedSkill; Start throws when the scene has none.
        unitController = FindObjectOfType<UnitController>();
        if (unitController == null)
            throw new Exception("Error: UnitController not found!.");
    }

    public void Reset() {
        skillPerUnits.Clear();
    }
    /// <summary>
    /// OnEnable runs before Start, so Events.instance must already exist when the bar is enabled.
    /// </summary>
    public void OnEnable() {
        Events.instance.AddListener<UnitStatsChangedEvent>(UnitStatsChangedEventHandler);
        Events.instance.AddListener<FightStartedEvent>(FightStartedEventHandler);
    }

    public void OnDisable() {
        Events.instance.RemoveListener<UnitStatsChangedEvent>(UnitStatsChangedEventHandler);
        Events.instance.RemoveListener<FightStartedEvent>(FightStartedEventHandler);
    }

    void Update() {
        if (Stage.IsInstanceValid && Stage.instance.unitController != null) {
            // The loop ends at the first pressed button whose slot is selectable, so at most one
            // skill is submitted per frame.
            if(Stage.instance.unitController.CanAcceptInput) {
                for (int i = 0; i < skillsList.Count && i < SkillsButtons.Length; i++) {
                    if (Input.GetButtonDown(SkillsButtons[i])) {
                        PortraitSkill ps = skillsList[i].GetComponent<PortraitSkill>();
                        if (ps.isSelectable) {
                            ps.OnUISubmit();
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the default slot's highlighting flag and hides its HighLight;
    /// FightStartedEventHandler does the same.
    /// </summary>
    void UnitStatsChangedEventHandler(UnitStatsChangedEvent theEvent) {
        if (skillsList != null && skillsList.Count > 0) {
            skillsList[0].GetComponent<PortraitSkill>().showHighliting = false;

	        SetHighlightDefaulSkill(false);
        }
    }

    void FightStartedEventHandler(FightStartedEvent theEvent) {
        if (skillsList != null && skillsList.Count > 0) {
            skillsList[0].GetComponent<PortraitSkill>().showHighliting = false;

	        SetHighlightDefaulSkill(false);
        }
    }

    /// <summary>
    /// The private overload ignores AI units and units out of the initiative bar.
    /// </summary>
    public void SetSelectedUnit(Unit unit) {
        UnitViewComponent uvc = unit.unitView;
        SetSelectedUnit(uvc);
    }

    /// <summary>
    /// Adds bar skills to an unit.
    /// </summary>
    /// <param name="unitView">Unit view.</param>
    public void AddSkillsBar(UnitViewComponent unitView) {

        // Slots exist only after the first call; later calls reuse them and only add this unit's
        // data.
        if (skillsList.Count == 0) {
            skillsBarParent = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "SkillsBar"));

            skillsBarParent.transform.SetParent(transform);
            skillsBarParent.transform.localScale = Vector3.one;
            skillsBarParent.transform.localPosition = Vector3.zero;
            skillsBarParent.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(290, 35, 0);

            int i = 0;

            // Slot 0 is marked as the default skill and anchored at x = -78, left of the others.
            var skill = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "Skill").transform);
            SetVisibility(skill.transform.Find("HighLight"), false);
            skill.SetParent(skillsBarParent.transform);
            skill.transform.localScale = Vector3.one;
            skill.name = skill.name + i;
            skillsList.Add(skill);
            skill.GetComponent<PortraitSkill>().isDefaultSkill = true;
            i++;

            skill.transform.localPosition = Vector3.zero;
            skill.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(-78, 0, 0);
            
            // Slots 1 to 4 start with both highlight children hidden; Arrange positions them.
            for (; i < 5; i++) {
                skill = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "Skill").transform);
               
                skill.SetParent(skillsBarParent.transform);
                SetVisibility(skill.transform.Find("HighLight"), false);
                SetVisibility(skill.transform.Find("CostIcon/CostIconHighLight"), false);
                skill.transform.localScale = Vector3.one;
                skill.name = skill.name + i;
                skillsList.Add(skill);
            }

            // Arrange starts at index 1, so slot 0 keeps its -78 position.
            Arrange(skillsList);
            const int limit = 5; // The hotkeys and the skills bar is fixed. So 5 maximum.
            // Binds each slot's Hotkey to its button name; the loops above always create exactly
            // five slots.
            for (int j = 0; j < limit; j++) {
                skillsList[j].GetComponentInChildren<Hotkey>().SetButton(SkillsButtons[j]);
            }
        }

        List<SkillData> skillPortraits = new List<SkillData>();


        // Only interactive skills become entries, in the dictionary's enumeration order, and entry
        // i later fills slot i, so the first interactive skill lands in the default slot.
        foreach (var pair in unitView.GetUnit().skills) {
            string skillId = pair.Key;
            SkillActivityPointer pointer = pair.Value;

            if (pointer.IsInteractive) {
	            SkillData skillData = new SkillData();
	            skillData.unit = unitView;
	            skillData.skillPointer = unitView.GetUnit().skills[skillId];
	            skillData.apCost = pointer.APCost;
	            skillData.IconSprite = DataHelper.LoadSkillIcon(pointer.Icon);
	            skillData.IconSpriteConfirmButton = null;
	            skillData.isSelectable = true;
                SkillInfoData skillInfoData = default(SkillInfoData);
                skillInfoData.title = skillId;
                skillInfoData.description = "Cool <color=#b73f22ff>skill</color> description.";
                skillInfoData.cooldownInfo = "Cooldown info.";
                skillInfoData.apCost = skillData.apCost;
                
                // The tooltip key is CodeName followed by skillId, so units sharing a CodeName use
                // the same key.
                skillInfo.AddContent(unitView.GetUnit().CodeName + skillId, skillInfoData);
                skillData.skillId = skillId;
                skillData.skillInfo = skillInfo;
	            skillPortraits.Add(skillData);
            }
        }

        // Throws if this unit view was already added.
        skillPerUnits.Add(unitView, new MatchSkillsBarUnit(unitView, skillPortraits, skillsBarParent.transform));
    }

    public void RemoveSkillPortraits(UnitViewComponent unit) {
        skillPerUnits.Remove(unit);
    }

    /// <summary>
    /// Checks only the first min(skill count, 5) slots. If none is selected it returns slot 0's
    /// icon.
    /// </summary>
    public Sprite GetSelectedSkillIcon(UnitViewComponent unitView) {
        var matchInfo = skillPerUnits[unitView];
        for (int i = 0; i < matchInfo.skills.Count && i < skillsList.Count; i++) {
            var skill = skillsList[i].GetComponent<Portrait>();
            if (skill.isSelected) {
                return skill.IconSprite;
            }
        }
        return skillsList[0].GetComponent<Portrait>().IconSprite;
    }

    /// <summary>
    /// Sets the skills in the skills bar of a unit.
    /// </summary>
    /// <param name="unitView">Unit view.</param>
    void SetSelectedUnit(UnitViewComponent unitView) {
        // Always an AI skill could be selected. The bar now needs greater correctness to disable actions.
        // The fastest way to avoid the AI skills appearing in the bar is ignoring them.
        if (unitView.GetUnit().isAI || unitView.GetUnit().states.IsOn("NOT_IN_INITIATIVE_BAR")) {
            // Returning early leaves the previous unit's skills showing in the bar.
            return;
        }

        MatchSkillsBarUnit matchInfo = skillPerUnits[unitView];

        int i = 0;
        // Example: with 3 skills, slots 0 to 2 are filled and shown, and the loop after this one
        // hides slots 3 and 4. Skills past the fifth are not shown.
        for (; i < matchInfo.skills.Count && i < skillsList.Count; i++) {
            if (i == 0) {
                SetVisibility(skillsList[i], true);
            } else {
                SetVisibility(skillsList[i], true);
            }
            PortraitSkill ps = skillsList[i].GetComponent<PortraitSkill>();
            ps.unit = unitView;
            ps.skillPointer = matchInfo.skills[i].skillPointer;
            ps.SetSkillCost();
            ps.isSelectable = matchInfo.skills[i].isSelectable;
            ps.isSelected = matchInfo.skills[i].isSelected;
            ps.IconSprite = matchInfo.skills[i].IconSprite;
	        ps.IconSpriteConfirmButton = matchInfo.skills[i].IconSpriteConfirmButton;
            ps.skillInfo = matchInfo.skills[i].skillInfo;
            ps.skillId = matchInfo.skills[i].skillId;
            // The visible sprite lives on the Mask/Icon child, so it is set here as well as on the
            // portrait.
            Image image = skillsList[i].Find("Mask/Icon").GetComponent<Image>();
            image.sprite = ps.IconSprite;
        }
        for (; i < skillsList.Count; i++) {
            SetVisibility(skillsList[i], false);
        }
    }

    /// <summary>
    /// Selecting a skill deselects all others, and selecting an already selected skill deselects
    /// it. Example: skills A, B, C with B selected; passing C selects C and deselects B, while
    /// passing B leaves nothing selected. In that second case, or when skill isn't in the unit's
    /// list, the fallback selects slot 0 and the unit's default activity.
    /// </summary>
    public void SetSelectedSkill(UnitViewComponent unitView, Activity skill, bool clickedOnDefaulSkill = false) {
        MatchSkillsBarUnit matchInfo;
        if (skillPerUnits.TryGetValue(unitView, out matchInfo)) {
            bool hasSelectedSkill = false;
            for (int i = 0; i < matchInfo.skills.Count && i < skillsList.Count; i++) {
                if (matchInfo.skills[i].skillPointer.activity == skill) {
                    if (!matchInfo.skills[i].isSelected) {
                        matchInfo.skills[i].isSelected = true;
                        skillsList[i].GetComponent<Portrait>().isSelected = true;
                        unitController.SetActivityController(skill);
                        hasSelectedSkill = true;
                    } else {
                        matchInfo.skills[i].isSelected = false;
                        skillsList[i].GetComponent<Portrait>().isSelected = false;
                    }
                } else {
                    matchInfo.skills[i].isSelected = false;
                    skillsList[i].GetComponent<Portrait>().isSelected = false;
                }
            }
            if (!hasSelectedSkill) {
                matchInfo.skills[0].isSelected = true;
                skillsList[0].GetComponent<Portrait>().isSelected = true;
	            unitController.SetActivityController(unitView.GetUnit().GetDefaultActivity());
            }
        } else {
            // An unknown unit is only logged; the highlight refresh below still runs.
            Debug.LogWarningFormat("Could not find matchskillsbarunit for key: {0} - and skill:{1}", unitView, skill != null? skill.activityId: "nullSkill");
        }

        SetHighlightOnSelectedSkill();
    }

    /// <summary>
    /// aps[1]'s width is used for every slot. Each active slot from index 1 gets x = 40, then x
    /// advances by 1.5 times that width; with width 60 the x values are 40, 130, 220, 310. Inactive
    /// slots leave no gap. Needs at least two entries.
    /// </summary>
    public void Arrange(List<Transform> aps) {
        float sizeDelta = aps[1].GetComponent<RectTransform>().sizeDelta.x;
        float gap = 40;
        for (int i = 1; i < aps.Count; i++) {
            if (aps[i].gameObject.activeSelf) {
                aps[i].localPosition = Vector3.zero;
                aps[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(gap, 0);
                gap += sizeDelta + sizeDelta / 2;
            }
        }
    }

    public void SetHighlightDefaulSkill(bool showHighlight) {
        if (skillsList.Count > 0) {
            // The highlight shows only when requested and slot 0 is selected.
            if (skillsList[0].GetComponent<Portrait>().isSelected && showHighlight) {
                SetVisibility(skillsList[0].Find("HighLight"), true);
            } else {
                SetVisibility(skillsList[0].Find("HighLight"), false);
            }
        }
    }

    public bool IsDefaulSkillHighlighted() {
        // Reads the y = 7000 position that SetVisibility uses when the object has no Canvas.
        return skillsList.Count > 0 && skillsList[0].Find("HighLight").transform.localPosition.y != 7000;
    }
    
    public void SetHighlightOnSelectedSkill() {
        for (int i = 0; i < skillsList.Count; i++) {
            // DOComplete finishes running tweens first. The selected slot then scales to 1 over
            // 0.2 s with its HighLight shown, unless the HUD is hidden; every other slot takes 0.1
            // s with it hidden.
            if (skillsList[i].GetComponent<Portrait>().isSelected && !PowerBarsVisibility.Instance.hidingHUD) {
                skillsList[i].DOComplete();
                skillsList[i].DOScale(1, 0.2f);
                SetVisibility(skillsList[i].Find("HighLight"), true);
            } else {
                skillsList[i].DOComplete();
                skillsList[i].DOScale(1, 0.1f);
                SetVisibility(skillsList[i].Find("HighLight"), false);
            }
        }
    }

    /// <summary>
    /// True only when the first selected slot among the unit's filled slots isn't slot 0. Throws
    /// for units not in skillPerUnits.
    /// </summary>
    public bool NotDefaultSkillSelected(Unit unit) {
        MatchSkillsBarUnit matchInfo = skillPerUnits[unit.unitView];
        for (int i = 0; i < matchInfo.skills.Count && i < skillsList.Count; i++) {
            if (skillsList[i].GetComponent<Portrait>().isSelected) {
	            return i != 0;
            }
        }
        return false;
    }

    /// <summary>
    /// A null transform, such as a failed Find, is ignored. With a Canvas, only its enabled flag
    /// changes and the position stays. Otherwise y moves to visibleYPos (default 0) or to 7000. Any
    /// Selectable is interactable only while visible.
    /// </summary>
    public void SetVisibility(Transform gameObject, bool isVisible, float visibleYPos = 0) {
        if (gameObject != null) {
            Canvas highLight = gameObject.GetComponent<Canvas>();
            if (highLight != null) {
                highLight.enabled = isVisible;
            } else if (isVisible) {
                gameObject.localPosition = new Vector3(gameObject.localPosition.x, visibleYPos, gameObject.localPosition.z);
            } else {
                gameObject.localPosition = new Vector3(gameObject.localPosition.x, 7000, gameObject.localPosition.z);
            }
            var selectable = gameObject.GetComponent<Selectable>();
            if (selectable != null) {
                selectable.interactable = isVisible;
            }
        }        
    }
}
