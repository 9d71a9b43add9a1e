/*
 * Inspector references for start-time, icon, main text and duration; no behaviour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Store
{
	public class MorgueQuestItem : MonoBehaviour
	{
		public TextMeshProUGUI startTime;

		public Image icon;

		public TextMeshProUGUI mainText;

		public TextMeshProUGUI duration;
	}
}
