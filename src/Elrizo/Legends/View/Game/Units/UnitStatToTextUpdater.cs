/*
 * Each frame reads a named stat from the assigned unit. Only when the value differs from the last
 * one shown does it format the value with formatString and hand the result to the localization
 * component for the text.
 */
using Elrizo.Legends.Model.Game.Units;
using TMPro;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units
{
    public class UnitStatToTextUpdater : MonoBehaviour
    {
        public TextMeshProUGUI text;
        public Unit unit;
        public string stat;
        public string formatString;

        /// <summary>
        /// The sentinel makes the first ordinary stat value differ, so the text is written on the
        /// first frame a unit is set.
        /// </summary>
        private float oldValue = float.MinValue;

        public void Update()
        {
            if(unit == null)
            {
                return;
            }
            var newVal = unit.stats.GetStatValue(stat);
            if(newVal != oldValue)
            {
                oldValue = newVal;
                LocalizationComponent.SetFinalText(text, string.Format(formatString, newVal), false);
            }
        }
    }
}
