/*
 * Adds an editor context-menu command that reloads ability definitions through the shared
 * AbilitiesDefinitions instance.
 */
using Elrizo.Legends.Model.Game.Units.Abilities;
using UnityEngine;

namespace AssemblyCSharp {
    public class AbilitiesLoaderComponent : MonoBehaviour {
        [ContextMenu("Reload Abilities")]
        public void ReloadAbilities() {
            AbilitiesDefinitions.instance.Load();
        }
    }
}
