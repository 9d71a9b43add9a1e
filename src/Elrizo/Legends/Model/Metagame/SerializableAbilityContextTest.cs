/*
 * A component holding a SerializableAbilityContext field, so Unity serializes it and runs its
 * callbacks.
 */
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    public class SerializableAbilityContextTest : MonoBehaviour
    {
        public SerializableAbilityContext abilityContext = new SerializableAbilityContext();
    }
}
