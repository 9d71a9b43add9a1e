/*
 * A ScriptableObject maps each confirm button type to frame, chance and mask sprites for each cost
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ConfirmButtonCostConfig
{
    public ConfirmButtonCostType cost;
    public Sprite frame;
    public Sprite chance;
    public Sprite mask;
}

[System.Serializable]
public class ConfirmButtonConfig
{
    public ConfirmButtonType type;

    public List<ConfirmButtonCostConfig> values;
}


[CreateAssetMenu(fileName = "ConfirmButtonAsset", menuName = "Elrizo/Legends/ConfirmButtonAsset")]
public class ConfirmButtonAsset : ScriptableObject
{
    public List<ConfirmButtonConfig> buttonConfig = new List<ConfirmButtonConfig>();

    public ConfirmButtonConfig GetButtonConfig(ConfirmButtonType buttonType)
    {
        // Returns null when no config has this type, and throws InvalidOperationException when two
        // configs share it.
        return buttonConfig.SingleOrDefault(b => b.type == buttonType);
    }
}
