/*
 * Adds increment to the progress entry at index for achievementId and then saves the game at once,
 * so every call persists progress.
 */
using Elrizo.Legends.Model.Metagame;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Utils {
    using Elrizo.Legends.Model.Metagame.Achievements;

    public class AchievementIncrementAction : MonoBehaviour {

        public string achievementId;
        public int increment = 1;
        public int index;

        public void Execute() {
            MetagameManager.instance.Player.AchievementManager.IncrementProgress(achievementId, index, increment);
            MetagameManager.instance.SaveGameManager.Save();
        }
    }
}
