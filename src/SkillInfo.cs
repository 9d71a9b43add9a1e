using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Localization;
using TMPro;
using UnityEngine;

/// <summary>
/// Info panel shown over a skill button: title, description, cooldown and AP cost. One panel is
/// shared by the whole skills bar and holds the content of every unit's skills.
/// </summary>
public class SkillInfo : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI cooldownInfo;
    public TextMeshProUGUI apCost;

    private Dictionary<string, SkillInfoData> contents = new Dictionary<string, SkillInfoData>();

    /// <summary>
    /// The key is the unit's CodeName followed by the skill id; a second add replaces the first.
    /// </summary>
    public void AddContent(string key, SkillInfoData data)
    {
        contents[key] = data;
    }

    /// <summary>
    /// Starts from the stored content of the skill and replaces the texts with the localized ones
    /// where the localization has them.
    /// </summary>
    public void ShowAllInfo(SkillActivityPointer skillPointer)
    {
        SkillInfoData data = default(SkillInfoData);
        if (skillPointer.activity != null && skillPointer.activity.owner != null)
        {
            contents.TryGetValue(skillPointer.activity.owner.CodeName + skillPointer.activityId, out data);
        }

        LocalizationHelper.SkillTooltipInfoData tooltipInfo = LocalizationHelper.SkillTooltipInfo(skillPointer);
        if (tooltipInfo.foundData)
        {
            data.title = tooltipInfo.name;
            data.description = tooltipInfo.description;
        }
        data.cooldownInfo = LocalizationManager.instance.LocalizeString("skill_COOLDOWN", skillPointer);
        data.apCost = skillPointer.APCost;

        title.text = data.title;
        description.text = data.description;
        cooldownInfo.text = data.cooldownInfo;
        apCost.text = data.apCost.ToString();
        gameObject.SetActive(true);
    }
}
