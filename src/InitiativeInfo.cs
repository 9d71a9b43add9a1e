/*
 * Shows an info panel for one unit, using display data prepared per unit in infoDatas. ShowTitle
 * shows only the upper-cased name. ShowAllInfo also fills one row per modifier with the modifier's
 * localized name. The panel slides down 10 units when enabled and snaps back to its stored
 * position when disabled.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Elrizo.Legends.Model.Game;

public class InitiativeInfo : MonoBehaviour
{
	public GameObject specs;
	public TextMeshProUGUI title;
	public Dictionary<Unit, InitiativeInfoData> infoDatas = new Dictionary<Unit, InitiativeInfoData>();

	public Sprite backgroundFriendly;
	public Sprite backgroundHostile;

	private Vector3 oriPosition;
	private void Start()
	{

	}

	public void OnEnable()
	{
		// Captured on each enable, so OnDisable restores the position held before the slide.
		oriPosition = this.transform.localPosition;
		this.transform.DOLocalMoveY(oriPosition.y - 10, 0.3f).SetEase(Ease.OutSine);
	}

	public void OnDisable()
	{
		this.transform.DOKill();
		this.transform.localPosition = oriPosition;
	}

	public void ShowTitle(Unit unit)
	{
		specs.SetActive(false);
		// The dictionary indexer throws when the unit was never added to infoDatas.
		title.text = infoDatas[unit].name.ToUpper();
	}

	public void ShowAllInfo(Unit unit)
	{
		specs.SetActive(true);
		title.text = infoDatas[unit].name.ToUpper();
		List<ModifierInstance> modifiers = unit.modifiers;

		InitiativeInfoData infoData = infoDatas[unit];
		// Needs one prepared row per modifier; rows left from an earlier display are hidden first.
		foreach (Transform oldRow in infoData.rowsInfo)
		{
			oldRow.gameObject.SetActive(false);
		}
		for (int i = 0; i < modifiers.Count; i++)
		{
			Transform row = infoData.rowsInfo[i];
			ModifierInstance modifier = modifiers[i];
			// The localization key is the modifier id followed by "_NAME".
			string desc = LocalizationManager.instance.LocalizeString(modifier.ModifierId + "_NAME");
			row.Find("Description").GetComponent<TextMeshProUGUI>().text = desc;
			row.gameObject.SetActive(true);
		}
	}
}
