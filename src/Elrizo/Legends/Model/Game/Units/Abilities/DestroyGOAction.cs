/*
 * Destroys a Unity GameObject picked out by an ability expression. The constructor keeps the
 * Object expression, Execute turns its value into a GameObject and passes it to Object.Destroy,
 * and GetParseConfig marks Object as required.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class DestroyGOAction : AbilityAction
    {
        public IExpression objectExpression;
        #region [Constructor]
        public DestroyGOAction(IDictionary<string, IExpression> attributes)
        {
            objectExpression = attributes.GetValueOrDefault("Object", null);
        }
        #endregion

        #region [Execute]
        public override void Execute(AbilityContext context)
        {
            object objectValue = objectExpression.GetObject(context);
            GameObject go = null;
            // A GameObject is used as it is, while a Component resolves to the GameObject it sits
            // on, so passing a component removes its whole object and not just that component. Any
            // other value leaves go null.
            if (objectValue is GameObject)
            {
                go = (GameObject) objectValue;
            }
            else if (objectValue is Component)
            {
                go = ((Component) objectValue).gameObject;
            }
            Object.Destroy(go);
        }
        #endregion
        
        #region [GetParseConfig]
        public static ParseConfig GetParseConfig()
        {
            return new ParseConfig
            {
                type = typeof(DestroyGOAction),
                returnExpression = false,
                parameters = new Dictionary<string, ParseConfig>()
                {
                    {"Object", new ParseConfig
                        {
                            kind = "GENERIC_EXPRESSION"
                        }
                    }
                }
            };
        }
        #endregion

    }
}
