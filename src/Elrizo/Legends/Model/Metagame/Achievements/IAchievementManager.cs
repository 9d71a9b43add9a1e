    /*
     * Declares achievement enums and a manager that tracks progress, completion, notification and
     * seen state by string id. Progress can be raised as a whole or at an index, and cleared for
     * one achievement or for a whole scope. Pending notifications are checked per location into a
     * caller's list, with an optional cache.
     */
    using System.Collections.Generic;
    using Elrizo.Legends.View.Utils;
    using UnityEngine;

    namespace Elrizo.Legends.Model.Metagame.Achievements
    {
        public enum
        AchievementNotificationLocation
        {
            OnCompleted = 0,
            OnNodeSolved = 1,
            /// <summary>
            /// Hidden is 99, not 2, so a location added after OnNodeSolved can take 2 without
            /// meeting it.
            /// </summary>
            Hidden = 99
        }

        public enum
        AchievementScope
        {
            Slot = 0,
            Run = 1,
            Combat = 2,
        }

        public enum
        AchievementStateStatus
        {
            Uncompleted = 0,
            Completed = 1,
            CompletedAndNotified = 2,
            Ignore = 999,
            // Names that the save code uses: not completed yet, and above every completed state.
            Locked = Uncompleted,
            /// <summary>
            /// Locked, Unlocked and Uncompleted all equal 0, so every comparison treats them as one
            /// status; Hidden likewise equals Ignore at 999.
            /// </summary>
            Unlocked = Uncompleted,
            Hidden = Ignore
        }

        public interface
        IAchievementManager
        {
            AchievementDefinitionConfig AchievementDefinitionConfig {
                get;
            }

            bool IsCompleted(string id);
            bool IsNotified(string id);

            void Notify(string id);
            void CheckPendingNotification(AchievementNotificationLocation notificationLocation, List<string> notificationsPending, bool useCache = true);

            bool IncrementProgress(string id, int progress);
            bool IncrementProgress(string id, int index, int progress);

            void ClearProgress(string id);
            void ClearCurrentsForScope(AchievementScope scope);

            List<AchievementInstance> GetAllAchievements();

            List<AchievementDefinition> GetAllDefinitions();

            int GetCurrent(string id);

            AchievementDefinition GetDefinition(string id);

            AchievementInstance GetAchievementInstance(string id);

            bool HasUnseen();

            List<string> GetUnseen();

            void MarkSeen(string id);
            void MarkComplete(string achievementId);
        }
    }
