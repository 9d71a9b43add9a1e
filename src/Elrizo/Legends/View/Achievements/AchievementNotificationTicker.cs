/*
 * Every frame, asks the player's achievement manager for notifications pending at this component's
 * location. It queues each one on the notification manager and then reports it through Notify.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.View.Achievements
{
    public class AchievementNotificationTicker : MonoBehaviour
    {
        public AchievementNotificationLocation location;
        List<string> reusablePendingList = new List<string>();

        public void Update()
        {
            // The list is reused across frames to avoid allocating, and clearing it first keeps
            // the previous frame's ids from being shown again.
            reusablePendingList.Clear();
            var achievementManager = MetagameManager.instance.Player.AchievementManager;
            achievementManager.CheckPendingNotification(location, reusablePendingList, true);
            if (!reusablePendingList.IsEmpty())
            {
                foreach (var id in reusablePendingList)
                {
                    AchievementNotificationManager.Instance.Show(achievementManager.GetDefinition(id));
                    achievementManager.Notify(id);
                }
            }
        }
    }
}
