/*
 * Sets whether the gameplay camera is taken over, from a numeric "TakeOver" attribute converted to
 * a bool. The flag stays set until another action or other code changes it.
 */
using System.Collections.Generic;
using System.Reflection;
using Elrizo.Legends.Common;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class CameraControlAction : AbilityAction
    {
        private readonly IDictionary<string, IExpression> attributes;

        public CameraControlAction(IDictionary<string, IExpression> attributes)
        {
            this.attributes = attributes;
        }
        
        public override void Execute(AbilityContext context)
        {
            // "TakeOver" has no default, so the script must provide it; the number goes through
            // FloatToBool before it is assigned.
            var takeOver = attributes["TakeOver"].GetFloat(context).FloatToBool();
            MonoSingleton<CameraBase>.Instance.gameplayCamera.TakenOver = takeOver;
        }

        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>
                {
                    {"TakeOver", new ParseConfig {kind = ExpressionKinds.generic_expression}},
                }
            };
        }
    }
}
