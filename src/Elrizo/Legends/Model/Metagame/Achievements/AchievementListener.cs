/*
 * Singleton relay that forwards achievement progress increments to subscribed handlers.
 * AchievementManager raises it after every applied increment, and nothing is invoked when there
 * are no subscribers.
 */
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Metagame.Achievements {
    public class AchievementListener : MonoSingleton<AchievementListener> {
        public delegate void IncrementProgressHandler(string id, int index, int progress, bool changed, AchievementInstance instance);
        
        public event IncrementProgressHandler IncrementProgressEvent;

        public void OnIncrementProgress(string id, int index, int progress, bool changed, AchievementInstance instance) {
            IncrementProgressEvent?.Invoke(id, index, progress, changed, instance);
        }
    }
}
