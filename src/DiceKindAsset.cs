/*
 * Editor-created asset that maps each dice kind to a success sprite and a failure sprite.
 * DiceController looks up its entry by kind to texture its faces.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using UnityEngine;

[System.Serializable]
public class DiceKindConfig
{
    public DiceChallenge.DiceResult.DiceKind kind;
    public Sprite trueTextureSprite;
    public Sprite falseTextureSprite;
}
[CreateAssetMenu(fileName = "DiceKindAsset", menuName = "Elrizo/Legends/DiceKindAsset")]
public class DiceKindAsset : ScriptableObject
{
    public List<DiceKindConfig> diceKindConfig = new List<DiceKindConfig>();

    public DiceKindConfig GetDiceConfig(DiceChallenge.DiceResult.DiceKind kind)
    {
        // Returns null when no entry has the kind, and throws if two entries share it.
        return diceKindConfig.SingleOrDefault(s => s.kind == kind);
    }
}
