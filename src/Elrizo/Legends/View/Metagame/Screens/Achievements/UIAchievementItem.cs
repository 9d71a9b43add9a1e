/*
 * Drives one achievement row: it fills the title, description and icon from an achievement
 * definition, shows an optional progress bar, and switches the row's animator between three visual
 * states. Set `instance` before calling SetProgress, because that method reads the scope from its
 * definition. Clicking an unseen row replays the completed animation and plays a notification
 * sound.
 */
using DarkTonic.MasterAudio;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.Achievements
{
    public class UIAchievementItem : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI title;
        [SerializeField] TextMeshProUGUI description;
        [SerializeField] TextMeshProUGUI progressText;
        [SerializeField] RectTransform progressBar;
        [SerializeField] Animator animator;
        [SerializeField] UnityEngine.UI.Image achievementIcon;

        [SerializeField] GameObject progressBarContainer;

        /// <summary>
        /// Names the three row states. The class applies them through the SetStatus methods; it
        /// keeps no field of this type.
        /// </summary>
        public enum Status
        {
            Uncompleted,
            CompletedSeen,
            CompletedUnseen
        }

        public AchievementInstance instance;

        public void SetIconDataById(string id) {
            var achievementIcon = DataHelper.LoadAchievementIcon(id);
            this.achievementIcon.sprite = achievementIcon;
        }
        public void SetData(AchievementDefinition definition) {
            this.title.SetLocalizableText(LocalizationHelper.AchievementTitle(definition.id));
            this.description.SetLocalizableText(LocalizationHelper.AchievementDescription(definition), false, LocalizationHelper.AchievementDescriptionParams(definition));
        }
        
        /// <summary>
        /// The bar shows only when the container is assigned, total is above 1 and the
        /// achievement's scope is Slot. For example, current 3 and total 4 set the bar's X scale to
        /// 0.75 and the text to "3/4". A total of 0 or 1 hides the bar before any division happens.
        /// </summary>
        public void SetProgress(int current, int total) {
            if (this.progressBarContainer != null) {
                var isVisible = total > 1 && this.instance.achievementDefinition.scope == AchievementScope.Slot;
                this.progressBarContainer.SetActive(isVisible);
                if (isVisible) {
                    var progress = (float)current / total;
                    this.progressBar.localScale = this.progressBar.localScale.WithX(progress);
                    this.progressText.text = current + "/"+ total;
                }
            }
        }

        public void SetStatusCompletedSeen() {
            if (this.animator != null) {
                // Layer -1 and normalized time 0 restart the state from its beginning, even if it
                // is already playing.
                this.animator.Play("Completed", -1, 0);
            }
        }

        public void SetStatusCompletedUnseen() {
            if (this.animator != null) {
                this.animator.Play("CompletedUnseen", -1, 0);
            }
        }

        public void SetStatusUncompleted() {
            if (this.animator != null) {
                this.animator.Play("Uncompleted", -1, 0);
            }
        }

        public void ClickOnUnseenAchievementItem() {
            this.SetStatusCompletedSeen();
            MasterAudio.PlaySound("krl_sfx_achievement_showNotification");
        }
    }
}
