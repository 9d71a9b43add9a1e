/*
 * Shows a floating message over a unit: either a localized text or a skill icon. Unit is required,
 * and Text, TextColor, Icon and Prefab are optional. GlobalValidate rejects an action with neither
 * a Text nor an Icon expression. At execution text wins over icon. Within text, a prefab wins over
 * a colour. When the unit evaluates to null nothing is raised, though text is still localized or
 * the icon still loaded.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Model.Common.Parsers;
using System.Reflection;
using UnityEngine;
using Elrizo.Legends.Utils;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.View.Game.Scene;
using Elrizo.Localization;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [GenerateParserHelper]
    public class UnitRaiseMessageAction : AbilityAction
    {
        public IExpression unitExpression;
        public IExpression textExpression;
        public IExpression textColorExpression;
        public IExpression iconExpression;
        public IExpression prefabExpression;

        public UnitRaiseMessageAction(IDictionary<string, IExpression> attributes)
        {
            unitExpression = attributes.GetValueOrDefault("Unit", null);
            textExpression = attributes.GetValueOrDefault("Text", null);
            textColorExpression = attributes.GetValueOrDefault("TextColor", null);
            iconExpression = attributes.GetValueOrDefault("Icon", null);
            prefabExpression = attributes.GetValueOrDefault("Prefab", null);
        }

        public override void Execute(AbilityContext context)
        {
            // Unit is required by the parser, yet its value may be null. Every use below checks
            // for that.
            Unit unit = (Unit)unitExpression.GetObject(context);

            // The null-conditional calls make each missing optional expression yield null instead
            // of throwing.
            string text = (string)textExpression?.GetObject(context);
            string icon = (string)iconExpression?.GetObject(context);
            string prefab = (string)prefabExpression?.GetObject(context);

            // When both Text and Icon are given, only the text path runs and the icon is never
            // shown.
            if (text != null)
            {
                // The colour is evaluated here even when a prefab is given; in that case it is
                // then ignored.
                string textColor = (string)textColorExpression?.GetObject(context);
                // The text is treated as a localization key and replaced by the localized string
                // before display.
                text = LocalizationManager.instance.LocalizeString(text);

                if (unit != null)
                {
                    if (prefab != null)
                    {
                        // The prefab path takes no colour, so any TextColor has no effect here.
                        unit.unitView.RaiseMessage(text, prefab);
                    }
                    else
                    {
                        // Blue is used only when TextColor is absent.
                        Color color = Color.blue;
                        if (textColor != null)
                        {
                            // Accepts HTML-style strings such as "#FF0000", "#F00", "#FF000080" or
                            // a named colour like "red". The returned success flag is not checked.
                            ColorUtility.TryParseHtmlString(textColor, out color);
                        }
                        unit.unitView.RaiseMessage(text, color);
                    }
                }
            }
            else
            {
                // Reached when the text evaluates to null, even if only a TextColor or Prefab was
                // given. Icon itself may then also be null, and it is passed on as it is.
                Sprite iconSprite = DataHelper.LoadSkillIcon(icon);
                if (unit != null)
                {
                    unit.unitView.RaiseIconMessage(iconSprite);
                }
            }
        }

        /// <summary>
        /// Text, Icon and Prefab are parsed as string expressions, while TextColor is parsed as a
        /// generic expression.
        /// </summary>
        public static ParseConfig GetParseConfig()
        {
            ParseConfig parseConfig = new ParseConfig
            {
                type = MethodBase.GetCurrentMethod().DeclaringType,
                returnExpression = false,
            };
            parseConfig.parameters = new Dictionary<string, ParseConfig>
            {
                { "Unit", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION
                }},
                { "Text", new ParseConfig
                {
                    kind = ParserKind.STRING_EXPRESSION,
                    optional = true,
                }},
                { "TextColor", new ParseConfig
                {
                    kind = ParserKind.GENERIC_EXPRESSION,
                    optional = true,
                }},
                { "Icon", new ParseConfig
                {
                    kind = ParserKind.STRING_EXPRESSION,
                    optional = true,
                }},
                { "Prefab", new ParseConfig
                {
                    kind = ParserKind.STRING_EXPRESSION,
                    optional = true,
                }},
            };

            parseConfig.validate = GlobalValidate;

            return parseConfig;
        }

        /// <summary>
        /// Only the fourth argument, the action under validation, is read. The check looks at
        /// whether the expressions exist, not at what they evaluate to.
        /// </summary>
        private static void GlobalValidate(ParseConfig arg1, string arg2, Dictionary<string, IExpression> arg3, object arg4)
        {
            UnitRaiseMessageAction action = (UnitRaiseMessageAction)arg4;

            //If we didnt give a text or an icon, nothing to raise
            if (action.textExpression == null && action.iconExpression == null)
            {
                throw new System.Exception("UnitRaiseMessageAction needs text or icon");
            }
        }
    }

}
