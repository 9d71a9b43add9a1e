/*
 * Holds references to six stat displays for the hero management screen.
 */
using UnityEngine;

public class UIHeroManageStats : MonoBehaviour
{
	public UIHeroManageStat textLife;
	public UIHeroManageStat textSpeed;
	public UIHeroManageStat textDamage;
	public UIHeroManageStat textArmor;
	public UIHeroManageStat textMagicArmor;
	public UIHeroManageStat textRankBanner;

	void Start() {
		
	}
}
