/*
 * Inspector references for start-time, main text and duration labels; no behaviour.
 */
using TMPro;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Screens.Store
{
	public class MorgueFightItem : MonoBehaviour
	{
		public TextMeshProUGUI startTime;

		public TextMeshProUGUI mainText;

		public TextMeshProUGUI duration;
	}
}
