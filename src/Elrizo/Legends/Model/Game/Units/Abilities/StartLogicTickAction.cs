/*
 * Spawns a logic turn-action ticker at a position and starts it at once. Execute reads the delay,
 * the spawn position and the tick kind from their expressions. It loads the
 * "LogicTurnActionTicker" prefab from the "scenario" asset bundle and instantiates its
 * LogicTurnActionTickerComponent at that position. It sets the tick type and remaining time on the
 * new instance, then calls Tick. Time defaults to "0" and TickType to FX.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Scene;
using System.Reflection;
using UnityEngine;
using Elrizo.AssetBundles;
using UnityEngine.Rendering;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class StartLogicTickAction : AbilityAction
    {
        public IExpression contextExpression;
        public IExpression timeExpression;
        public IExpression tickTypeExpression;
        public IExpression positionExpression;

        public StartLogicTickAction(IDictionary<string, IExpression> attributes)
        {
            contextExpression = attributes.GetValueOrDefault("Context", null);
            timeExpression = attributes.GetValueOrDefault("Time", null);
            tickTypeExpression = attributes.GetValueOrDefault("TickType", null);
            positionExpression = attributes.GetValueOrDefault("Position", null);
        }

        public override void Execute(AbilityContext context)
        {
            float time = timeExpression.GetFloat(context);
            // Position must evaluate to a boxed Vector3 and has no default. Any other value throws
            // InvalidCastException.
            Vector3 position = (Vector3)positionExpression.GetObject(context);
            // The tick kind arrives as an int and is cast to TurnActionController.TickInfoType.
            TurnActionController.TickInfoType tickType = (TurnActionController.TickInfoType)tickTypeExpression.GetInt(context);

            // The prefab is fetched on every execution, and each call creates a new ticker.
            GameObject go = AssetBundleManager.LoadAsset<GameObject>("scenario", "LogicTurnActionTicker");
            // Instantiating the component clones its whole GameObject. The returned value is the
            // component on the new copy, placed at the position with no rotation.
            LogicTurnActionTickerComponent instance = GameObject.Instantiate(go.GetComponent<LogicTurnActionTickerComponent>(), position, Quaternion.identity);
            instance.tickType = tickType;
            // Both fields are set before Tick, so the first tick already sees this action's type
            // and time.
            instance.timeLeft = time;

            instance.Tick();
        }

        public static ParseConfig GetParseConfig()
        {
            ParseConfig parseConfig = new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
            };
            parseConfig.parameters = new Dictionary<string, ParseConfig>
            {
                { "Context", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                    optional = true,
                }},
                { "Time", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                    defaultValue = "0"
                }},
                { "TickType", new ParseConfig
                {
                    kind = ParserKind.ENUM_EXPRESSION,
                    extraParams = new List<object>() {typeof(TurnActionController.TickInfoType)},
                    defaultValue = Enum.GetName(typeof(TurnActionController.TickInfoType),TurnActionController.TickInfoType.FX)
                }},
                { "Position", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
            };

            return parseConfig;
        }
    }

}
