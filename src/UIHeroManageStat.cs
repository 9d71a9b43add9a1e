/*
 * Displays one hero stat as text and an icon, and attaches a tooltip to it the first time one is
 * requested.
 */
using Elrizo.Legends.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHeroManageStat : MonoBehaviour {
	public TextMeshProUGUI text;

	public TooltipContentAndVisibilityController tooltip;

	public Image icon;

	void Start()
	{
		
	}

	public void CreateAndSetupTooltip() {
		if (tooltip == null) {
			TooltipContentAndVisibilityController tooltip = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(transform, null);
			this.tooltip = tooltip;

			// Shifts the tooltip's scale by how far this stat is shrunk. At a stat scale of 0.8
			// the factor is 0.2, so a tooltip at scale 1 becomes 1.2.
			float sizeFactor = 1 - transform.localScale.x;
			var initScale = tooltip.transform.localScale;
			tooltip.transform.localScale = new Vector3(initScale.x + sizeFactor, initScale.y + sizeFactor, 1f);
			RectTransform rectTransform = transform.parent.GetComponent<RectTransform>();
			LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
		}
	}
}
