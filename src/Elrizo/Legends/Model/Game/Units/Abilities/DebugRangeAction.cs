/*
 * Shows a temporary ring at a point so that ranges can be checked by eye. Execute evaluates the
 * center, radius and duration, instantiates a ring prefab from the asset bundles at the center,
 * tells its range indicator to draw the ring and sets the auto-remove delay to the duration.
 * GetParseConfig makes Duration default to 1.
 */
using System.Collections.Generic;
using Elrizo.AssetBundles;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.View;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class DebugRangeAction : AbilityAction 
    {
        private IDictionary<string, IExpression> attributes;

        public DebugRangeAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }

        public override void Execute(AbilityContext context)
        {
            // Center must evaluate to a boxed Vector3; any other object makes the unboxing cast
            // throw.
            Vector3 center = (Vector3)attributes["Center"].GetObject(context);
            float radius = attributes["Radius"].GetFloat(context);
            float duration = attributes["Duration"].GetFloat(context);
            // The prefab is loaded by bundle and asset name on every call. It must carry both
            // RangeIndicatorInterface and AutoRemoveWithDelay, or the GetComponent calls below
            // return null and the next member access throws.
            GameObject rangeGO = GameObject.Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "DebugRingRangeIndicator"), center, Quaternion.identity);
            rangeGO.GetComponent<RangeIndicatorInterface>().Show(center, radius, Color.white, false);
            rangeGO.GetComponent<AutoRemoveWithDelay>().delay = duration;
        }
        
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(DebugRangeAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Center", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"Radius", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    },
                    {"Duration", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION", 
                            defaultValue = "1"
                        }
                    }
                }
            };
        }
    }
}
