/*
 * Button that shows a star count through the localization component and greys out its orb icon
 * when disabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHeroPromoteButton : MonoBehaviour
{
	public TextMeshProUGUI stars;

	public Material grayScaleMaterial;

	public Image orbsIcon;

	void Start()
	{
		
	}

	public void SetVisibleStars(int num) {
		LocalizationComponent.SetFinalText(stars, num.ToString(), false);
	}

	public void SetEnableOrbIcon(bool enable) {

		// A null material gives the image its default look again.
		orbsIcon.material = enable ? null : grayScaleMaterial;
	}
}
