/*
 * Serializable record of one applied modifier: its instance id, the definition id it came from,
 * its remaining turns and a saved ability context.
 */
using System;

namespace Elrizo.Legends.Model.Metagame.Heroes
{
    [Serializable]
    public class ModifierData
    {
        public string modifierId;
        public string modifierArchetype;
        public int remaining;

        /// <summary>
        /// The context is cloned too, so the copy does not share it with the original.
        /// </summary>
        public ModifierData Clone()
        {
            return new ModifierData()
            {
                modifierId = modifierId,
                modifierArchetype = modifierArchetype,
                remaining = remaining,
                context = context.Clone()
            };
        }

        public SerializableAbilityContext context = new SerializableAbilityContext();
    }
}
