/*
 * Ties one modifier definition to a target hero along with its per-instance data, and counts down
 * its remaining turns on the turn-finished event before removing itself from the hero.
 */
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace Elrizo.Legends.Model.Metagame.Heroes
{
    public class MapHeroModifierInstance
    {
        public Hero target;
    
        public ModifierData modifierData;

        public MapHeroModifierDefinition modifier;
        
        public Modifier combatModifier;

        public void OnEvent(string eventId, AbilityContext context)
        {
            modifier.OnEvent(eventId, context, this);

            if (eventId == MapHeroModifierDefinition.MapModifierEvents.ON_TURN_FINISHED)
            {
                modifierData.remaining--;

                // Only an exact zero removes it; a count that starts at zero or below keeps going
                // down.
                if (modifierData.remaining == 0)
                {
                    Remove();
                }
            }
        }

        public void Remove()
        {
            target.RemoveModifier(this);
        }
    }
}
