/*
 * Fills one icon-and-counter entry of an adventure summary. SetData loads the icon and writes the
 * count, and it greys a zero entry with disabledMaterial. CreateAndSetupTooltip attaches a
 * tooltip. ShowParticleVFX later reads the count back from the label to decide whether to play the
 * reveal effect.
 */
using DarkTonic.MasterAudio;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using TMPro;
using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
using UnityEngine;
using UnityEngine.UI;

public class AdventureSummaryItem : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI counter;
	[SerializeField]
	private Image image;
	public Material disabledMaterial;
	public GameObject particleVFX;
	[System.NonSerialized]
	public AdventureSummaryItemData itemData;
	private TooltipContentAndVisibilityController tooltip;

	public void SetData(string imageName, bool showCounter, int counterValue)
	{
		image.sprite = DataHelper.LoadAdventureSummaryIcon(imageName);
		LocalizationComponent.SetFinalText(counter, counterValue.ToString(), false);
		counter.gameObject.SetActive(showCounter);
		// A zero count gets the disabled material, which ShowParticleVFX clears only for counts
		// above zero.
		if (counterValue == 0)
		{
			image.material = disabledMaterial;
			counter.color = Color.white;
		}
		GetComponent<GraphicRaycaster>().enabled = false;
	}

	public void CreateAndSetupTooltip(string title, string description)
	{
        // Only the first call builds the tooltip, so titles and descriptions passed in later calls
        // are ignored.
        if (this.tooltip == null)
        {
            this.tooltip = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(transform, null);
            // Adds the gap between 1 and the item's x scale to both tooltip axes: an item scaled
            // to 0.8 turns a tooltip scale of 1 into 1.2.
            float num = 1f - base.transform.localScale.x;
            Vector3 localScale = this.tooltip.transform.localScale;
            this.tooltip.transform.localScale = new Vector3(localScale.x + num, localScale.y + num, 1f);
            LayoutRebuilder.ForceRebuildLayoutImmediate(base.transform.parent.GetComponent<RectTransform>());
            this.tooltip.SetupTooltipContent(title, description, null, null, null);
        }
	}

	public void ShowParticleVFX()
	{
		int result = 0;
		// The count comes from the label text that SetData wrote, so text that doesn't parse
		// leaves 0 and skips the effect.
		int.TryParse(counter.text, out result);
		if (particleVFX != null && result > 0)
		{
			particleVFX.SetActive(true);
			MasterAudio.PlaySound("krl_sfx_mapGeneric_skillUnlockFlip");
			image.material = null;
		}
	}
}
