/*
 * Holds the colours, frames and banner for each initiative portrait type.
 * GetPortraitInitiativeConfig returns the one entry matching the type, null when none matches, and
 * throws when more than one does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class PortraitInitiativeConfig
{
  public PortraitInitiativeType type;
  public Sprite companionFrame, legendFrame;
  public Color backgroundColor;
  public Color lifeColor;
  public Color buffColor;
  public Color debuffColor;
  public Sprite banner;
}

[CreateAssetMenu(fileName = "PortraitInitiativeAsset", menuName = "Elrizo/Legends/PortraitInitiativeAsset")]
public class PortraitInitiativeAsset : ScriptableObject
{
  public List<PortraitInitiativeConfig> portraitConfig = new List<PortraitInitiativeConfig>();

  public PortraitInitiativeConfig GetPortraitInitiativeConfig(PortraitInitiativeType type)
  {
    return portraitConfig.SingleOrDefault(i => i.type == type);
  }
}
