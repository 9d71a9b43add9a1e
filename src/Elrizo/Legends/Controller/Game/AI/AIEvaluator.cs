/*
 * Defines scorers that write a utility value into an AI action candidate passed by ref, so the
 * caller sees the score in its own candidate. DummyAIEvaluator assigns a small random score.
 * PerAffectedAIEvaluator sums configurable expressions over every unit in the shared
 * InterfaceDataRepository's affected list. It uses one expression for units in the acting owner's
 * group and another for the rest. GetParseConfig describes the two optional expressions that a
 * parser builds into the attributes dictionary given to the constructor.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Utils;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Controller.Game.AI
{
    public abstract class AIEvaluator
    {
        protected AIEvaluator()
        {
        }

        public abstract void Evaluate(ref AIActionCandidate actionCandidate);
    }

    public class DummyAIEvaluator : AIEvaluator
    {
        
        public override void Evaluate(ref AIActionCandidate actionCandidate)
        {
            // Unity's float Random.Range includes both ends, so the score lies from 0 to 0.2 and
            // differs between calls.
            actionCandidate.utility = Random.Range(0f,0.2f);
        }
    }
    
    public class PerAffectedAIEvaluator : AIEvaluator
    {
        
        /// <summary>
        /// Keyed by the parameter names in GetParseConfig, and either key may be absent because
        /// both are declared optional.
        /// </summary>
        private IDictionary<string, IExpression> attributes;

        public PerAffectedAIEvaluator(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Evaluate(ref AIActionCandidate actionCandidate)
        {
            var units = InterfaceDataRepository.instance.affectedUnits;
            var group = actionCandidate.activityInterface.Owner.unitGroup;
            // The context's parent is the ability instance context. SOURCE is set once and TARGET
            // is overwritten for each unit, so one context object serves the whole loop.
            var inputContext = new AbilityContext
            {
                Parent = actionCandidate.activityInterface.AbilityInstance.InstanceContext
            };
            inputContext.SetObject("SOURCE", actionCandidate.activityInterface.Owner);
            // A missing key gives null, and the loop then adds nothing for that side.
            var allyFactor = attributes.GetValueOrDefault("AllyFactor");
            var enemyFactor = attributes.GetValueOrDefault("EnemyFactor");
            float utility = 0;
            foreach (var unit in units)
            {
                inputContext.SetObject("TARGET", unit);
                // Group equality alone decides ally versus enemy, so the owner itself counts as an
                // ally if it is in the list. Example: two allies scoring 0.5 each and one enemy
                // scoring 1 give a utility of 2.0, and an empty list gives 0.
                if (unit.unitGroup == group)
                {
                    if (allyFactor != null)
                    {
                        utility += allyFactor.GetFloat(inputContext);
                    }
                }
                else
                {
                    if (enemyFactor != null)
                    {
                        utility += enemyFactor.GetFloat(inputContext);
                    }
                }
            }
            // The sum replaces any earlier utility on the candidate rather than adding to it.
            actionCandidate.utility = utility;
        }

        public static Model.Common.Parsers.ParseConfig GetParseConfig()
        {
            
            return new Model.Common.Parsers.ParseConfig{
                type = typeof(PerAffectedAIEvaluator),
                returnExpression = false,
                parameters = new Dictionary<string, Model.Common.Parsers.ParseConfig> {
                    {"AllyFactor", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION",optional = true}},
                    {"EnemyFactor", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION",optional = true}},
                }
            };
        }
    }
}
