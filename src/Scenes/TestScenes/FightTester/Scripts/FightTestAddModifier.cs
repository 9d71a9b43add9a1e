/*
 * Applies one ability modifier, looked up by modifierId, to every unit whose view matches any of
 * cinematicIds. The optional source cinematic id picks one unit as the modifier's source.
 * Otherwise each unit is passed as its own source. Each unit gets a fresh AbilityContext filled
 * from parameters, so one unit's values are never shared with another. The duration is passed as
 * is, with a default of -1. Every add is tagged "FightTester".
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

namespace Scenes.TestScenes.FightTester.Scripts
{
    public class FightTestAddModifier : MonoBehaviour
    {
        [System.Serializable]
        public class FightTestAddModifierParam
        {
            public string param;
            public float value;
        }

        public List<string> cinematicIds;
        public string modifierId;
        public int duration = -1;
        public string sourceCinematicId;
        public List<FightTestAddModifierParam> parameters;
        
        public void Execute()
        {
            var fxManager = FXManager.Instance;
            GameObject sourceCinematicGO = !string.IsNullOrEmpty(sourceCinematicId) ? CinematicIdsManagerComponent.Instance.Find(sourceCinematicId) : null;
	        // The null-conditional only guards a missing GameObject. A found object must carry a
	        // UnitViewComponent.
	        var sourceUnit = sourceCinematicGO?.GetComponent<UnitViewComponent>().GetUnit();
            
            var modifier = AbilitiesDefinitions.instance.ability_modifiers[modifierId];

            foreach (var cinematicId in cinematicIds)
            {
                // Every GameObject found for the id must have a UnitViewComponent, or GetUnit is
                // called on null.
                IList<UnitViewComponent> components =  CinematicIdsManagerComponent.Instance.FindAll(cinematicId).Select(o => o.GetComponent<UnitViewComponent>()).ToList();
                foreach (var component in components)
                {
                    var unit = component.GetUnit();
                    // With no source cinematic id, sourceUnit is null, so each unit is passed as
                    // its own source.
                    var targetUnit = sourceUnit ?? unit;
                    AbilityContext context = new AbilityContext();
                    foreach (FightTestAddModifierParam fightTestAddModifierParam in parameters)
                    {
                        context.SetFloat(fightTestAddModifierParam.param, fightTestAddModifierParam.value);
                    }
                    unit.AddModifier(new ModifierInstance(modifier, context), targetUnit, duration, "FightTester");
                }
            }
        }
    }
}
