/*
 * Debug component that writes each achievement increment to the Unity log: the id, the added
 * amount, current over total, and whether the counter changed.
 */
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Achievements {
    public class AchievementLogger : MonoBehaviour {
        void Start() {
            // Subscribes for the logger's lifetime; OnDestroy unsubscribes.
            AchievementListener.Instance.IncrementProgressEvent += InstanceOnIncrementProgressEvent;
        }

        void OnDestroy() {
            // The listener may already be gone during teardown, so unsubscribing is skipped in
            // that case.
            if (AchievementListener.IsInstanceValid)
                AchievementListener.Instance.IncrementProgressEvent -= InstanceOnIncrementProgressEvent;
        }

        private void InstanceOnIncrementProgressEvent(string id, int index, int progress, bool changed, AchievementInstance instance) {
            Debug.Log($"ACHIEVEMENT-INCREMENT: {id} - {progress} - {instance.Current}/{instance.Total} - {changed}");
        }
    }
}
