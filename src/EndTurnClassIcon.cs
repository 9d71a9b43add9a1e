/*
 * Shows a class icon next to the end-turn button for a unit. The icon appears only outside a
 * tutorial run, when the unit has one of four class tags and at least one skill in the skills bar
 * that can execute now. Otherwise the icon is hidden. A tooltip can also be created once on
 * demand.
 */
using System.Linq;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Utils;
using Elrizo.Utils;
using UnityEngine;
using UnityEngine.UI;

public class EndTurnClassIcon : MonoBehaviour
{

    public UnitClassEndTurnIconAsset endTurnTraitsIcon;
    public Image iconImage;
    public TooltipContentAndVisibilityController tooltip;
    public Material grayScaleMaterial;

    /// <summary>
    /// Creates the tooltip only once, then rebuilds the parent's layout immediately so the new
    /// child is sized in the same frame.
    /// </summary>
    public void CreateAndSetupTooltip()
    {
        if(tooltip == null)
        {
            var t = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(transform,null);

            this.tooltip = t;
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        }
    }

    public void SetUnitClassIcon(Unit unit)
    {
        // Takes the first tag matching any of the four class keys. The result is null when the
        // unit has none, and then no icon is shown.
        var unitClassKey = unit.unitDefinition.cinematicTags.FirstOrDefault(s => s == "ct_might" || s == "ct_athletics" || s == "ct_magic" || s == "ct_craft");
        bool canUseAnySkill = false;
        MatchSkillsBarUnit matchSkillsBarUnit = SkillsBar.InstSkill.skillPerUnits[unit.unitView];
        if (matchSkillsBarUnit != null)
        {
            // The flag is overwritten per skill with a pointer and the loop breaks on the first
            // executable one. It ends true only if some skill can execute, and stays false when
            // there are no skills.
            foreach (SkillData skillData in matchSkillsBarUnit.skills)
            {
                if (skillData.skillPointer != null)
                {
                    canUseAnySkill = skillData.skillPointer.CanExecute;
                    if (canUseAnySkill)
                        break;
                }
            }
        }
        if (!Elrizo.Legends.Model.Metagame.MetagameManager.instance.Player.AdventureManager.IsCurrentRunTutorial() && unitClassKey != null && canUseAnySkill)
        {
            var unitClassIconConfig = endTurnTraitsIcon.GetConfigByKey(unitClassKey);
            if (unitClassIconConfig != null)
            {
                iconImage.sprite = unitClassIconConfig.classIcon;
                iconImage.gameObject.SetActive(true);
                SetIconStatus(true);
            }
            else
            {
                // A class key with no config in the asset hides the icon.
                iconImage.gameObject.SetActive(false);
            }
        }
        else
        {
            SetIconStatus(false);
        }
    }

    public void SetIconStatus(bool isOn)
    {
        iconImage.gameObject.SetActive(isOn);
    }

}
