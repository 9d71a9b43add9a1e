/*
 * A ScriptableObject list stores per-hero position and fill adjustments for the big portrait,
 * looked up by hero definition name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ExoTransformDataAdjust
{
    public string heroDefinitionName;
    public float xPos;
    public float yPos;
    public float fillAmount = 0.293f;

    public ExoTransformDataAdjust(string heroDefName,float x, float y, float fillAmount)
    {
        this.heroDefinitionName = heroDefName;
        this.xPos = x;
        this.yPos = y;
        this.fillAmount = fillAmount;
    }
}

[CreateAssetMenu(fileName = "BigPortraitSetExoPositionByHeroAsset", menuName = "Elrizo/Legends/BigPortraitSetExoPositionByHeroAsset")]
public class BigPortraitSetExoPositionByHeroAsset : ScriptableObject
{
    public List<ExoTransformDataAdjust> exoTransformsDataAdjust = new List<ExoTransformDataAdjust>();

    public ExoTransformDataAdjust GetExoTransformDataAdjust(string id)
    {
        // SingleOrDefault returns null when no entry matches, and throws InvalidOperationException
        // when two entries share a name.
        return exoTransformsDataAdjust.SingleOrDefault(i => i.heroDefinitionName == id);
    }
}
