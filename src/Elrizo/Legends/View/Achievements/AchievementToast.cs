/*
 * Displays one achievement toast. It starts invisible, and Show fills the item view with the
 * definition and icon for an id, then restarts the Show animation.
 */
using DarkTonic.MasterAudio;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Metagame.Screens.Achievements;
using UnityEngine;

namespace Elrizo.Legends.View.Achievements
{
    public class AchievementToast : MonoBehaviour
    {
        
        [SerializeField] UIAchievementItem achievementItem;
        [SerializeField] CanvasGroup canvas;

        [SerializeField] Animator animator;
        void Awake()
        {
            canvas.alpha = 0;
        }

        public void PlayShowNotificationSound()
        {
            MasterAudio.PlaySound("krl_sfx_achievement_showNotification");
        }
        
        public void Show(string id)
        {
            var achievementDefinition = MetagameManager.instance.Player.AchievementManager.GetDefinition(id);
            achievementItem.SetData(achievementDefinition);
            achievementItem.SetIconDataById(id);
            // Layer -1 with normalized time 0 replays the state from its start, even while a toast
            // is still animating.
            animator.Play("Show", -1, 0f);
        }
    }
}
