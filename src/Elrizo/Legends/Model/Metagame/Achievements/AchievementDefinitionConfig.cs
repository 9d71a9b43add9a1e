/*
 * Loads achievement definitions from a comment-stripped JSON text asset and defines the
 * per-achievement save state. Parse deserializes the text with JsonUtility, then calls Init on
 * each definition to build the parameter lookup that GetParameter depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;


namespace Elrizo.Legends.Model.Metagame.Achievements {
    [Serializable]
    public class AchievementDefinition {
        public String              id;
        public Int32[]             totals;
        public AchievementScope    scope;
        public AchievementNotificationLocation notificationLocation;
        public bool worksInArena;
        
        [SerializeField]
        private List<AchievementDefinitionParameters> parameters;
        public  Dictionary<String, Int32>             parametersDict;

        /// <summary>
        /// Sums all per-index targets; for example, totals [3, 2] gives 5. AchievementInstance
        /// completes when its summed counters reach this value.
        /// </summary>
        public Int32 Total {
            get { return totals.Sum(); }
        }

        /// <summary>
        /// Throws when the id is absent, so optional parameters should use the overload that takes
        /// a default. Both overloads need Init to have run first, because JsonUtility leaves
        /// parametersDict unset.
        /// </summary>
        public Int32 GetParameter(String paramId) {
            Int32 result;
            if(parametersDict.TryGetValue(paramId, out result)) {
                return result;
            }
            
            throw new Exception("Achievement: Could not load parameter " + paramId + " from achivement " + id);
        }

        public Int32 GetParameter(string paramId, Int32 defaultValue) {
            Int32 result;
            if(parametersDict.TryGetValue(paramId, out result)) {
                return result;
            }
            
            return defaultValue;
        }

        /// <summary>
        /// JsonUtility does not fill dictionaries, so the serialized parameter list is copied into
        /// parametersDict here. A repeated parameter id makes ToDictionary throw.
        /// </summary>
        public void Init() {
            this.parametersDict = this.parameters.ToDictionary(definitionParameters => definitionParameters.id, definitionParameters => definitionParameters.value);
        }
    }

    [Serializable]
    public class AchievementState {
        public String                 id;
        public AchievementStateStatus status;
        public Int32[]                currents;
        public Boolean                seen;

        /// <summary>
        /// The copy gets its own currents array, so later progress on one state does not change the
        /// other.
        /// </summary>
        public AchievementState Clone() {
            return new AchievementState {
                    id       = this.id,
                    status   = this.status,
                    currents = (Int32[]) this.currents.Clone(),
                    seen     = this.seen
            };
        }
    }

    public class AchievementDefinitionConfig {
        public List<AchievementDefinition> achievements;

        public static AchievementDefinitionConfig Parse(string text) {
            AchievementDefinitionConfig achievementDefinitionConfig = JsonUtility.FromJson<AchievementDefinitionConfig>(text.StripComments());
            foreach (AchievementDefinition definition in achievementDefinitionConfig.achievements) {
                definition.Init();
            }

            return achievementDefinitionConfig;
        }
    }
}
