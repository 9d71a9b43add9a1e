/*
 * Moves the portrait's exo-skeleton image and sets its foremask fill for each hero, using offsets
 * looked up in a BigPortraitSetExoPositionByHeroAsset.
 */
using UnityEngine;
using UnityEngine.UI;

public class BigPortraitSetExoPositionByHero : MonoBehaviour
{
    public BigPortraitSetExoPositionByHeroAsset exoPositionAsset;
    private RectTransform rectTransform;
    public Image foremaskImage;

    private void Start()
    {
        this.rectTransform = this.GetComponent<RectTransform>();
    }

    public void SetPositionByHero(string heroDefinitionName)
    {
        // A hero with no entry leaves position and fill unchanged; rectTransform is only set in
        // Start.
        var config = exoPositionAsset.GetExoTransformDataAdjust(heroDefinitionName);
        if (config != null)
        {
            this.rectTransform.localPosition = new Vector2(config.xPos, config.yPos);
            this.foremaskImage.fillAmount = config.fillAmount;
        }
    }
}
