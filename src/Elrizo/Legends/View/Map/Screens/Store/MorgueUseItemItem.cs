/*
 * Inspector references for a start-time label, an icon and a main text; no behaviour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Store
{
	public class MorgueUseItemItem : MonoBehaviour
	{
		public TextMeshProUGUI startTime;

		public Image icon;

		public TextMeshProUGUI mainText;
	}
}
