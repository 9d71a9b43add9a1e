/*
 * Adds a single AI candidate for using the ability's own skill on a chosen target, scored by the
 * brain named by BrainId. It finds the unit's skill by the ability's id and binds that skill
 * activity's controller to its interface. It then fills a candidate with the target, rank 20, and
 * a name built from the ability id and an optional Name. Unlike the movement actions, it does not
 * check walk speed and builds no path.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.ActivityInterfaces;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Controller.Game.AI
{
    public class RunThisSkillAI : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public RunThisSkillAI(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            var unit = (Unit) attributes["Unit"].GetObject(context);

            var possibleActions = (List<AIActionCandidate>) attributes["PossibleActions"].GetObject(context);

            var ability = (AbilityInstance) attributes["Ability"].GetObject(context);

            var brainId = (string) attributes.GetObject("BrainId", context);
            // Target defaults to %UNIT, the same value Unit defaults to, so when both are omitted
            // the candidate targets the acting unit.
            var skillTarget = (Unit) attributes["Target"].GetObject(context);

            // The call passes an empty string as the fallback, so with an AbilityId of Strike and
            // no Name the candidate is named Strike-.
            var name = (string) attributes.GetObject("Name", context,"");
            
            // The skill is looked up by the ability's id, so the unit must own a skill under that
            // id.
            var skill = unit.skills[ability.AbilityId];

            var activity = skill.activity;
            var activityInterface = activity.GetInterfaceInstance() as MoveAndSkillInterface;
            // As with the movement actions, an activity without a MoveAndSkillController leaves
            // this null and the next line throws.
            var activityController = activity.GetControllerInstance() as MoveAndSkillController;
            
            activityController.ActivityId = activity.activityId;
            activityController.SetInterface(activityInterface);
            
            AIActionCandidate act = AIActionCandidate.Create();
            act.name = ability.AbilityId+"-"+name; 
            act.activityInterface = activityInterface;
            act.activityController = activityController;
            act.target = skillTarget;
            act.rank = 20;
            act.comment = "RunThisSkill";
            // The brain comes from the skill activity's ability instance rather than from the
            // Ability attribute, so it must be registered there.
            AIBrain brain = activityInterface.AbilityInstance.Ability.brains.GetValueOrDefault(brainId);
            if (brain == null)
            {
                throw new Exception("Could not load brain " + brainId);
            }

            // Eval runs after every field is set, since it receives the candidate by ref and may
            // read any of them.
            act.utility = brain.dse.Eval(ref act, activityInterface.AbilityInstance.InstanceContext);
            possibleActions.Add(act);
        }
        
        /// <summary>
        /// Name is the only optional parameter, and BrainId has no default, so the rule data must
        /// give it.
        /// </summary>
        public static Model.Common.Parsers.ParseConfig GetParseConfig()
        {
            return new Model.Common.Parsers.ParseConfig
            {
                type = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, Model.Common.Parsers.ParseConfig> {
                    {"Unit", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%UNIT"}},
                    {"PossibleActions", new Model.Common.Parsers.ParseConfig {kind ="GENERIC_EXPRESSION", defaultValue ="%POSSIBLEACTIONS"}},
                    {"Ability", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%ABILITY"}},
                    {"BrainId", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION"}},
                    {"Target", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION", defaultValue = "%UNIT"}},
                    {"Name", new Model.Common.Parsers.ParseConfig {kind = "GENERIC_EXPRESSION",optional = true}}
                }
            };
        }
        
    }
}
