/*
 * Rebuilds a tooltip from either a skill or a modifier and records whether localization data was
 * found. Tooltip container objects are kept per unit.
 */
using System;
using System.Collections.Generic;
using Elrizo.ExoSkeleton;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class SkillTooltipTesterTooltipContainer : MonoBehaviour
{
	public TooltipContent tooltipContent = null;
	public Image skillIcon = null;
	public SkillActivityPointer skillPointer = null;
	public ModifierInstance modifierInstance = null;
	[NonSerialized] public bool isLocalized = false;
	public TextMeshProUGUI debugTitle = null;

	public void RefreshLocalization()
	{
		Regenerate();
	}

	/// <summary>
	/// Chooses by priority: skillPointer first, then modifierInstance, else "BROKEN" for both
	/// texts. Only the skill path adds a bottom-left cooldown text, with no sprite. isLocalized is
	/// left unchanged in the "BROKEN" case.
	/// </summary>
	public void Regenerate()
	{
		string name;
		string description;
		Tuple<Sprite, string> bottomLeft = null;

		if (this.skillPointer != null)
		{
			LocalizationHelper.SkillTooltipInfoData info = LocalizationHelper.SkillTooltipInfo(this.skillPointer);
			name = info.name;
			description = info.description;
			bottomLeft = new Tuple<Sprite, string>(null, LocalizationManager.instance.LocalizeString("skill_COOLDOWN", skillPointer));

			this.isLocalized = info.foundData;
		}
		else if (this.modifierInstance != null)
		{
			LocalizationHelper.SkillModifierTooltipInfoData info = LocalizationHelper.SkillModifierTooltipInfo(this.modifierInstance);
			name = info.name;
			description = info.description;
			this.isLocalized = info.foundData;
		}
		else
		{
			name = "BROKEN";
			description = "BROKEN";
		}
		tooltipContent.SetupTooltipContent(name, description, null, bottomLeft);
	}
}

public class SkillTooltipTesterUnitContainer : MonoBehaviour
{
	public ExoSkeletonData exo;
	public Image icon;
	public SkillTooltipTesterTooltipContainer tooltipContainerPrefab;
	public RectTransform tooltipsRoot;
	public TextMeshProUGUI unitId;
	public LayoutElement layoutElement;

	/// <summary>
	/// Marked NonSerialized, so the list is rebuilt at runtime rather than saved with the object.
	/// </summary>
	[NonSerialized] public List<SkillTooltipTesterTooltipContainer> tooltips = new List<SkillTooltipTesterTooltipContainer>();
	public Unit unit = null;
}
