/*
 * Tracks the live progress of one achievement as an array of per-index counters. The sum of the
 * counters is compared with the definition's summed totals to move status from Uncompleted to
 * Completed, and Notify later moves it to CompletedAndNotified. The class also converts itself to
 * AchievementState for slot and run saves and reloads its counters from them.
 */
using System;
using System.Linq;

namespace Elrizo.Legends.Model.Metagame.Achievements {
    public class AchievementInstance {
        public AchievementDefinition achievementDefinition;
        public AchievementStateStatus status;
        public Int32[]                currents;
        public Boolean                seen = false;

        public int Total {
            get { return achievementDefinition.Total; }
        }

        public float Progress {
            get { return (float) Current / Total; }
        }

        public int Current {
            get { return currents.Sum(); }
        }

        /// <summary>
        /// Every status other than Uncompleted counts as completed, including Ignore.
        /// </summary>
        public Boolean IsCompleted() {
            return status != AchievementStateStatus.Uncompleted ? true : false;
        }

        /// <summary>
        /// Every status except Uncompleted and Completed returns true, so both CompletedAndNotified
        /// and Ignore count as notified.
        /// </summary>
        public Boolean IsNotified() {
            switch (status) {
                case AchievementStateStatus.Uncompleted:
                case AchievementStateStatus.Completed:
                    return false;
                default:
                    return true;
            }
        }

        public Boolean IsUnseen() {
            return !seen && IsCompleted() && achievementDefinition.notificationLocation != AchievementNotificationLocation.Hidden;
        }

        public Boolean IncrementProgress(Int32 progress) {
            return IncrementProgress(0, progress);
        }

        /// <summary>
        /// Example: with totals [3, 2] and currents [2, 0], IncrementProgress(0, 5) clamps
        /// currents[0] to 3 and returns true. IncrementProgress(9, 4) then falls back to the last
        /// index, clamps it to 2, reaches the total of 5 and sets Completed. After completion,
        /// every call returns false without changing anything.
        /// </summary>
        public Boolean IncrementProgress(Int32 index, Int32 progress) {
            if (IsCompleted()) {
                return false;
            }

            if (index >= currents.Length) {
                index = currents.Length - 1;
            }

            Int32 prevProgress = currents[index];
            currents[index] = prevProgress + progress;
            Int32 total = achievementDefinition.totals[index];
            if (currents[index] > total) {
                currents[index] = total;
            }

            OnProgressUpdated();

            // Returns false when the counter was already at its target, so callers can tell a real
            // change from a capped one.
            return prevProgress != currents[index];
        }

        private void OnProgressUpdated() {
            if (Current >= Total) {
                status = AchievementStateStatus.Completed;
            }
        }

        public void Notify() {
            status = AchievementStateStatus.CompletedAndNotified;
        }

        /// <summary>
        /// Only Slot-scope achievements keep their counters in the slot save. Other scopes store
        /// null counters and are rebuilt through ClearCurrents or LoadRun.
        /// </summary>
        public AchievementState GetStateForSlot() {
            return new AchievementState {
                    id       = achievementDefinition.id,
                    currents = achievementDefinition.scope == AchievementScope.Slot ? currents.ToArray() : null,
                    status   = status,
                    seen     = seen
            };
        }

        public AchievementState GetStateForRun() {
            return new AchievementState {
                    id       = achievementDefinition.id,
                    currents = currents.ToArray(),
                    status   = AchievementStateStatus.Ignore,
                    seen     = false
            };
        }

        public void LoadCurrents(Int32[] stateCurrents) {
            currents = stateCurrents.ToArray();
        }

        /// <summary>
        /// Allocates one zeroed counter per total when no array exists. Otherwise it zeroes the
        /// existing array in place and keeps its length.
        /// </summary>
        public void ClearCurrents() {
            if (currents == null) {
                currents = new Int32[achievementDefinition.totals.Length];
            } else {
                for (int i = 0; i < currents.Length; i++) {
                    currents[i] = 0;
                }
            }
        }

        public void MarkSeen() {
            seen = true;
        }
    }
}
