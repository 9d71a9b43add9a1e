/*
 * Turns on the global auto-localization flag when the component awakes.
 */
using UnityEngine;

namespace Elrizo.Localization
{
	public class AutoLocalizationEnabler : MonoBehaviour
	{
		
		void Awake() {
			LocalizationManager.USE_AUTO_LOCALIZATION = true;
		}
	}
}
