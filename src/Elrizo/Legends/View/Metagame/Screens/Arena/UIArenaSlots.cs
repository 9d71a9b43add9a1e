/*
 * Arena landing panel with the quick play and daily slots. Choosing one hides this panel and asks
 * UIArena to load that mode. Show re-enables the panel, selects the quick play button through a
 * delayed coroutine, and resets the daily slot's messages.
 */
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaSlots : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public GameObject content;
        public UIArenaSlotDaily dailySlot;
        public UIArenaSlotBase qpaSlot;
        public UIArena uiArena;

        public bool IsUIActive => this.canvasGroup.interactable;

        public void Show() {
            canvasGroup.CanvasGroupActive(true);
            StartCoroutine(this.qpaSlot.mainButton.gameObject.DelaySelect());
            this.dailySlot.SetBaseStatus();
        }

        public void LoadQPA() {
            this.canvasGroup.CanvasGroupActive(false);
            this.uiArena.LoadQPA();
        }

        public void LoadDaily() {
            this.canvasGroup.CanvasGroupActive(false);
            this.uiArena.LoadDaily();
        }

        /// <summary>
        /// Only the daily slot is refreshed here.
        /// </summary>
        public void Refresh() {
            this.dailySlot.Refresh();
        }
    }
    
}
