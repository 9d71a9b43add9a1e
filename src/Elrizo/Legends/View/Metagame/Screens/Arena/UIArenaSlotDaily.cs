/*
 * Shows the daily challenge entry slot and why it can or cannot be entered. Refresh first reads
 * the arena manager's playable status. That status enables or disables the button, greys the slot
 * through the UI effect, and shows the matching status message. Refresh then uses the stored
 * status to choose between the description and a countdown with the current score. Awake and
 * SetBaseStatus hide every message and the countdown.
 */
using Coffee.UIEffects;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Services.Analytics;
using Elrizo.Legends.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaSlotDaily : UIArenaSlotBase
    {
        [SerializeField] public UIArenaNextInIndicator nextInIndicator;

        [SerializeField] public GameObject osUpgradeMessage;
        [SerializeField] public GameObject loginMessage;
        [SerializeField] public GameObject appUpgradeMessage;        
        [SerializeField] public GameObject refreshingMessage;


        [SerializeField] public UIEffect uiEffect;

        /// <summary>
        /// RefreshStatus caches this and RefreshNextIn reads it, so Refresh must call them in that
        /// order.
        /// </summary>
        private DailyPlayableStatus dailyPlayableStatus;
        [SerializeField] public GameObject scoreGameObject;
        [SerializeField] public TextMeshProUGUI scoreTMP;
        

        private void Awake() {
            this.SetBaseStatus();
        }
        public void  SetBaseStatus() {

            this.osUpgradeMessage.gameObject.SetActive(false);
            this.appUpgradeMessage.gameObject.SetActive(false);
            this.refreshingMessage.gameObject.SetActive(false);
            this.loginMessage.gameObject.SetActive(false);
            this.nextInIndicator.gameObject.SetActive(false);
        }

        public void Refresh() {
            RefreshStatus();
            RefreshNextIn();
        }
        void RefreshStatus() {
            bool isAvailable = false;
            this.dailyPlayableStatus = MetagameManager.instance.ArenaManager.DailyPlayableStatus;

            isAvailable = dailyPlayableStatus == DailyPlayableStatus.PLAYABLE;
            this.mainButton.interactable = isAvailable;
            // A factor of 0 applies none of the effect when the daily is playable; 1 applies the
            // full effect otherwise.
            this.uiEffect.effectFactor = isAvailable ? 0 : 1;

            this.osUpgradeMessage.gameObject.SetActive(this.dailyPlayableStatus == DailyPlayableStatus.NEED_OS_UPGRADE);
            this.appUpgradeMessage.gameObject.SetActive(this.dailyPlayableStatus == DailyPlayableStatus.UPDATE_APP);
            this.refreshingMessage.gameObject.SetActive(this.dailyPlayableStatus == DailyPlayableStatus.PENDING);
            this.loginMessage.gameObject.SetActive(this.dailyPlayableStatus == DailyPlayableStatus.LOGIN_GAMECENTER);
        }
        
        void RefreshNextIn() {
            // Any status other than PLAYABLE shows the description and hides the countdown and
            // score, leaving the status message as the explanation.
            if (this.dailyPlayableStatus != DailyPlayableStatus.PLAYABLE) {
                this.nextInIndicator.gameObject.SetActive(false);
                this.description.gameObject.SetActive(true);
                scoreGameObject.SetActive(false);
                return;
            }

            int timeToNextDaily = MetagameManager.instance.ArenaManager.TimeToNextDaily();
            // A value of -1 means the daily can be played now. Any other value is shown as the
            // time left, the description is hidden, and the score appears if the manager has one.
            bool isUnavailable = timeToNextDaily != -1;
            this.nextInIndicator.gameObject.SetActive(isUnavailable);
            this.description.gameObject.SetActive(!isUnavailable);
            if (isUnavailable){
                this.nextInIndicator.SetTime(timeToNextDaily);
                var score = MetagameManager.instance.ArenaManager.CurrentScore();
                if (score != null) {
                    scoreGameObject.SetActive(true);
                    LocalizationComponent.SetFinalText(scoreTMP, score.Value.ToString());
                }
            }            
        }
        
    }

}
