/*
 * A SmartFormat source that turns a selector into a rounded integer read from the current value,
 * when that value is a skill activity pointer or a modifier instance. Any other value, or null,
 * returns false and this source resolves nothing.
 */
using SmartFormat.Core.Extensions;
using UnityEngine;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace Elrizo.Localization
{
    public class AbilitiesIFormatter : ISource
    {
        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            var currentValue = selectorInfo.CurrentValue;
            var selector = selectorInfo.SelectorText;

            if (currentValue == null)
            {
                return false;
            }

            var pointerVar = currentValue as SkillActivityPointer;
            if (pointerVar is { })
            {
                var result = pointerVar.ResolveVariable(selector);
                // Mathf.RoundToInt rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
                selectorInfo.Result = Mathf.RoundToInt(result);
                return true;
            }
            var modifierVar = currentValue as ModifierInstance;
            if(modifierVar is { }) {
                var result = modifierVar.ResolveFloatVariable(selector);
                selectorInfo.Result = Mathf.RoundToInt(result);
                return true;
            }

            return false;
        }
    }
}
