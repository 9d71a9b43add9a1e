/*
 * Replaces the parts of a target unit's skeleton with copies of one part picked at random from it.
 * Execute evaluates "Target" to a Unit and finds the ExoSkeletonData component under its view. It
 * then builds a clone for each non-shadow part and hands it to ReplacePart. GetParseConfig
 * describes the single "Target" parameter for the parser.
 */
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Common.Parsers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class GolemizeAction : AbilityAction
    {
        private IDictionary<string, IExpression> attributes;

        public GolemizeAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            // Casts the evaluated Target straight to Unit. A value of another type throws
            // InvalidCastException, and a view with no ExoSkeletonData gives null here.
            ExoSkeletonData data = ((Unit)attributes["Target"].GetObject(context)).unitView.GetComponentInChildren<ExoSkeletonData>();
            List<Part> baseParts = data.parts.FindAll(p => p.name != "Asst_Shadow");
            if (baseParts.Count == 0)
            {
                return; // only the shadow part, nothing to replace
            }

            // One non-shadow part is chosen for the whole unit, so every replaced part shares its look.
            Part randomPart = baseParts[UnityEngine.Random.Range(0, baseParts.Count)];

            foreach (Part part in data.parts)
            {
                if (part.name == "Asst_Shadow")
                {
                    continue; // ignore shadow
                }

                // Each clone takes the name of the part it replaces. It also takes that part's
                // vertices, which are written into the clone's existing array from index 0, so
                // that array must be at least as long.
                Part clone = randomPart.Clone();
                clone.name = part.name;

                part.vertices.CopyTo(clone.vertices, 0);

                data.ReplacePart(clone);

            }
        }

        /// <summary>
        /// Describes one generic-expression parameter, Target, with no default and not marked
        /// optional.
        /// </summary>
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(GolemizeAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    { "Target", new ParseConfig
                        {
                            kind = ParserKind.GENERIC_EXPRESSION,
                        }
                    },
                }
            };
        }
    }
}
