/*
 * Reacts to a unit triggering an epic event: it raises a popup for that unit and then bumps three
 * progress counters, one on the player's achievements and two in the encounter's adventure
 * summary.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class HitLegendaryTriggeredAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public HitLegendaryTriggeredAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            // Unit is the only parameter and feeds just the popup; the counters below do not
            // depend on which unit triggered.
            var unit = (Unit)attributes["Unit"].GetObject(context);

            MonoSingleton<PopupManager>.Instance.RaiseEpicPopup(unit);

            // Each counter grows by exactly one per execution, so running the action twice for one
            // event counts it twice.
            MetagameManager.instance.Player.AchievementManager.IncrementProgress("epic_count", 1);

            MetagameManager.instance.EncounterManager.AdventureSummaryIncrement("summary.epics_triggered", 1);
            MetagameManager.instance.EncounterManager.AdventureSummaryIncrement("summary.epics_triggered_arena", 1);

        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {"Unit", new ParseConfig {kind = "GENERIC_EXPRESSION"}}
                }
            };
        }
    }
}
