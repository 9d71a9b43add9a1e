/*
 * Owns the runtime state of every achievement. Init loads the definitions once; instances are then
 * created lazily for configured ids. IncrementProgress applies progress, marks the notification
 * location as modified, and reports to the listener and the platform achievement service. Load and
 * Save move slot state, SaveRun and LoadRun move Run-scope counters, and Unload drops instances
 * but keeps definitions. After Load, Run and Combat instances hold null counters until LoadRun
 * clears those scopes and allocates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Achievements {
    public class AchievementManager : IAchievementManager {
        [Serializable]
        public class AchievementsSave {
            public List<AchievementState> states;
        }

        private AchievementDefinitionConfig achievementDefinitionConfig;
        private Dictionary<String, AchievementDefinition> achievementDefinitions;
        /// <summary>
        /// Keyed by achievement id. Only ids present in achievementDefinitions ever get an entry,
        /// either from Load or lazily from GetAchievementInstance.
        /// </summary>
        private Dictionary<String, AchievementInstance> achievementInstances = new Dictionary<String, AchievementInstance>();

        /// <summary>
        /// Must be assigned before IncrementProgress runs for any achievement not flagged
        /// worksInArena, since that path reads IsPlayingArena.
        /// </summary>
        public AdventureManager adventureManager;
        
        /// <summary>
        /// Dirty flag per notification location, used by CheckPendingNotification. A missing entry
        /// counts as modified, so after Clear the next check always scans.
        /// </summary>
        private Dictionary<AchievementNotificationLocation, bool> modified = new Dictionary<AchievementNotificationLocation, bool>();
        
        //QUEST-456 Stowaway states probably are related to achievements configured in previous app versions.
        //When loading state, definition is checked to be assigned to definition, definition is ignored when configuration does not seek it.
        //But, for stability on transfers between versions, we can keep them here in order to not lose them on quicksaving.
        private List<AchievementState> stowawayStates;

        /// <summary>
        /// Must run before any other call. A repeated achievement id in the config makes
        /// ToDictionary throw.
        /// </summary>
        public void Init() {
            TextAsset achievementsConfigures = ResourcesWrapper.Load<TextAsset>("Balance/Achievements/AchievementsConfig");
            achievementDefinitionConfig = AchievementDefinitionConfig.Parse(achievementsConfigures.text); 
            achievementDefinitions = achievementDefinitionConfig.achievements.ToDictionary(definition => definition.id);
        }

        public AchievementDefinitionConfig AchievementDefinitionConfig {
            get { return achievementDefinitionConfig; }
        }

        public List<AchievementDefinition> GetAllDefinitions() {
            return achievementDefinitions.Values.ToList();
        }

        public List<AchievementInstance> GetAllAchievements() {
            return achievementInstances.Values.ToList();
        }
        
        public Boolean IsCompleted(String id) {
            AchievementInstance instance = GetAchievementInstance(id);
            return instance != null && instance.IsCompleted();
        }

        public Boolean IsNotified(String id) {
            AchievementInstance instance = GetAchievementInstance(id);
            return instance != null && instance.IsNotified();
        }

        public void Notify(string id) {
            AchievementInstance instance = GetAchievementInstance(id);
            instance?.Notify();
        }

        /// <summary>
        /// Appends to the caller's list, without clearing it, the ids of completed but unnotified
        /// achievements at the given location. With useCache, a location that has had no increment
        /// since its last cached check returns at once. With useCache false, it always scans and
        /// leaves the flag untouched. Notify does not set the flag.
        /// </summary>
        public void CheckPendingNotification(AchievementNotificationLocation notificationLocation, List<String> notificationsPending, bool useCache = true) {
            if (useCache) {
                if (!modified.GetValueOrDefault(notificationLocation, true)) {
                    return;
                }
                
                modified[notificationLocation] = false;
            }

            foreach (AchievementInstance achievement in achievementInstances.Values) {
                if (notificationLocation == achievement.achievementDefinition.notificationLocation) {
                    if (achievement.IsCompleted() && !achievement.IsNotified()) {
                        notificationsPending.Add(achievement.achievementDefinition.id);
                    }
                }
            }
        }

        public Boolean HasUnseen() {
            foreach (AchievementInstance instance in achievementInstances.Values) {
                if (instance.IsUnseen()) {
                    return true;
                }
            }
            
            return false;
        }

        public List<String> GetUnseen() {
            return achievementInstances.Values
                                       .Where(instance => instance.IsUnseen())
                                       .Select(instance => instance.achievementDefinition.id)
                                       .ToList();
        }

        public void MarkSeen(String id) {
            // Creates the instance on first use, like the other lookups.
            GetAchievementInstance(id).seen = true;
        }

        /// <summary>
        /// Fills every counter to its target, then routes a 1-point increment through
        /// IncrementProgress so the usual status change, listener event and platform report happen.
        /// That increment reports changed as false because the counter is already capped, and it is
        /// skipped in arena for achievements not flagged worksInArena.
        /// </summary>
        public void MarkComplete(String achievementId) {
            // Creates the instance on first use, like the other lookups.
            AchievementInstance achievementInstance = GetAchievementInstance(achievementId);
            achievementInstance.currents = achievementInstance.achievementDefinition.totals.ToArray();
            IncrementProgress(achievementId, 1);
        }
        
        public Boolean IncrementProgress(String id, int progress) {
            return IncrementProgress(id, 0, progress);
        }

        /// <summary>
        /// Returns false, recording nothing, for unknown ids and, during arena play, for
        /// achievements not flagged worksInArena. Otherwise the location is marked modified even
        /// when the increment changed nothing.
        /// </summary>
        public Boolean IncrementProgress(String id, Int32 index, Int32 progress) {
            AchievementInstance instance = GetAchievementInstance(id);
            if (instance == null) {
                return false;
            }

            //QUEST-456 Do not account for achievements that are not configured to be use in arena runs
            if (!instance.achievementDefinition.worksInArena && adventureManager.IsPlayingArena) {
                return false;
            }

            Boolean changed = instance.IncrementProgress(index, progress);
            modified[instance.achievementDefinition.notificationLocation] = true;

            if (AchievementListener.IsInstanceValid) {
                AchievementListener.Instance.OnIncrementProgress(id, index, progress, changed, instance);
            }

            if (PlatformManager.IsInstanceValid) {
                IServiceAchievements platformService = PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS) as IServiceAchievements;
                platformService?.HandleAchievementChanged(id, index, progress, changed, instance);
            }

            return changed;
        }

        public void ClearProgress(String id) {
            AchievementInstance instance = GetAchievementInstance(id);
            if (instance == null) {
                return;
            }

            instance.ClearCurrents();
        }

        public AchievementDefinition GetDefinition(String id) {
            return achievementDefinitions.GetValueOrDefault(id);
        }

        public int GetCurrent(string id) {
            AchievementInstance instance = GetAchievementInstance(id);
            return instance?.Current ?? 0;
        }

        /// <summary>
        /// Lazily creates an Uncompleted instance with zeroed counters for a configured id. Unknown
        /// ids return null and are not stored.
        /// </summary>
        public AchievementInstance GetAchievementInstance(String id) {
            AchievementInstance instance = achievementInstances.GetValueOrDefault(id);
            if (instance == null) {
                AchievementDefinition definition = achievementDefinitions.GetValueOrDefault(id);
                if (definition != null) {
                    instance = new AchievementInstance();
                    instance.achievementDefinition = definition;
                    instance.status = AchievementStateStatus.Uncompleted;
                    instance.ClearCurrents();

                    achievementInstances.Add(id, instance);
                }
            }

            return instance;
        }

        public void ClearCurrentsForScope(AchievementScope scope) {
            foreach (KeyValuePair<string,AchievementInstance> kvp in achievementInstances) {
                if (kvp.Value.achievementDefinition.scope == scope) {
                    kvp.Value.ClearCurrents();
                }
            }
        }

        /// <summary>
        /// Instance states are sorted by id, then unconfigured states from the last Load are
        /// appended unchanged. This keeps them through a load-save round trip.
        /// </summary>
        public AchievementsSave Save() {
            AchievementsSave save = new AchievementsSave {
                    states = achievementInstances.Values
                                                 .Select(instance => instance.GetStateForSlot())
                                                 .OrderBy(state => state.id)
                                                 .ToList()
            };
            
            if(stowawayStates != null && stowawayStates.Count > 0) {
                save.states.AddRange(stowawayStates);
            }

            return save;
        }

        /// <summary>
        /// Rebuilds all instances from the slot save, sending states without a definition to
        /// stowawayStates. If the save lists an id twice, the later state wins.
        /// </summary>
        public void Load(AchievementsSave save) {
            modified.Clear();
            if (save == null || save.states == null) {
                achievementInstances = new Dictionary<string, AchievementInstance>();
                return;
            }
            
            achievementInstances = new Dictionary<string, AchievementInstance>();
            if(stowawayStates == null) {
                stowawayStates = new List<AchievementState>();
            } else {
                stowawayStates.Clear();
            }

            foreach (AchievementState state in save.states) {
                AchievementDefinition definition = achievementDefinitions.GetValueOrDefault(state.id);
                if (definition == null) {
                    stowawayStates.Add(state);
                    continue;
                }

                // Counters are copied only for Slot scope. Run and Combat counters start null here
                // and are allocated when LoadRun clears those scopes.
                AchievementInstance instance = new AchievementInstance {
                        achievementDefinition = definition,
                        status = state.status,
                        currents = definition.scope == AchievementScope.Slot
                                ? state.currents.ToArray()
                                : null,
                        seen = state.seen
                };
                achievementInstances[definition.id] = instance;
            }
        }

        /// <summary>
        /// Only Run-scope counters go into the run save. Combat counters are not saved, and LoadRun
        /// resets them to zero.
        /// </summary>
        public AchievementsSave SaveRun() {
            AchievementsSave save = new AchievementsSave {
                    states = achievementInstances.Values
                                                 .Where(instance => instance.achievementDefinition.scope == AchievementScope.Run)
                                                 .Select(instance => instance.GetStateForRun())
                                                 .OrderBy(state => state.id)
                                                 .ToList()
            };

            return save;
        }

        /// <summary>
        /// Zeroes Run and Combat counters first, so ids absent from the save start at zero, then
        /// copies the saved counters. The status and seen fields of run states are not read.
        /// </summary>
        public void LoadRun(AchievementsSave save) {
            modified.Clear();
            
            // Clear currents for run achievements
            ClearCurrentsForScope(AchievementScope.Run);
            ClearCurrentsForScope(AchievementScope.Combat);
            
            if (save == null || save.states == null) {
                return;
            }
            
            foreach (AchievementState state in save.states) {
                // Instances are created on demand; ids no longer configured are skipped.
                AchievementInstance instance = GetAchievementInstance(state.id);
                instance?.LoadCurrents(state.currents);
            }
        }
       
        /// <summary>
        /// Drops instances, stowaways and dirty flags but keeps the definitions from Init, so a
        /// later Load works without reloading the config.
        /// </summary>
        public void Unload() {
            modified.Clear();
            stowawayStates?.Clear();
            achievementInstances = new Dictionary<string, AchievementInstance>();
        }
    }
}
