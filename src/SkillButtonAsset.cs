using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sprites of a skill button for one cost type: frame, highlight, disabled frame and cost icon.
/// </summary>
[System.Serializable]
public class SkillButtonCostConfig
{
    public ConfirmButtonCostType cost;
    public Sprite frame;
    public Sprite highlight;
    public Sprite disabled;
    public Sprite costImage;
}

[CreateAssetMenu(fileName = "SkillButtonAsset", menuName = "Elrizo/Legends/SkillButtonAsset")]
public class SkillButtonAsset : ScriptableObject
{
    public List<SkillButtonCostConfig> buttonConfig = new List<SkillButtonCostConfig>();

    /// <summary>
    /// Throws when two configs share a cost type and returns null when there is none.
    /// </summary>
    public SkillButtonCostConfig GetButtonConfig(ConfirmButtonCostType costType)
    {
        return buttonConfig.SingleOrDefault(b => b.cost == costType);
    }
}
