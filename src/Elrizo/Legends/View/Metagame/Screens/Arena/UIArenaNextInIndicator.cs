/*
 * Shows a countdown as hours, minutes and seconds. The hh part is only the hours component, so
 * 90000 seconds (25 h) is shown as 01:00:00.
 */
using System;
using Elrizo.Legends.Utils;
using TMPro;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaNextInIndicator : MonoBehaviour
    {
        public TextMeshProUGUI timeTMP;
        
        public void SetTime(int seconds)
        {
            var t = TimeSpan.FromSeconds(seconds);
            timeTMP.SetFinalText(t.ToString(@"hh\:mm\:ss"));
        }
    }
}
