/*
 * Queues achievement definitions and shows them one at a time through the toast, each followed by
 * a fixed delay. Show appends to the list and starts the coroutine only when none is running. The
 * coroutine drains the list in arrival order and clears its handle once empty, so the next Show
 * starts a fresh one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Achievements
{
    public class AchievementNotificationManager : MonoSingleton<AchievementNotificationManager>
    {
        private List<AchievementDefinition> achievementsToShow = new List<AchievementDefinition>();
        [SerializeField] AchievementToast toast;
        [SerializeField] float timeBetweenAchievements;

        Coroutine currentShowCoroutine;
        public void Show(AchievementDefinition achievement)
        {
            achievementsToShow.Add(achievement);
            // Unity runs a coroutine up to its first yield inside StartCoroutine, so the first
            // toast appears during this call.
            if (currentShowCoroutine == null)
            {
                currentShowCoroutine = StartCoroutine(ShowAchievementCoroutine());
            }
        }
        
        IEnumerator ShowAchievementCoroutine()
        {
            while (!achievementsToShow.IsEmpty())
            {
                var achievement = achievementsToShow[0];
                achievementsToShow.RemoveAt(0);
                toast.Show(achievement.id);
                // An achievement added during this wait, even after the last one, is picked up by
                // the same loop.
                yield return new WaitForSeconds(timeBetweenAchievements);
            }
            // Clearing the handle makes IsShowingAchievements false and lets Show start the
            // coroutine again.
            currentShowCoroutine = null;
        }

        public bool IsShowingAchievements => currentShowCoroutine != null;

        public void AddRandomAchievement()
        {
            var achievement = MetagameManager.instance.Player.AchievementManager.AchievementDefinitionConfig.achievements.Where(definition => definition.notificationLocation != AchievementNotificationLocation.Hidden).Random();
            Show(achievement);
        }
    }
}
