/*
 * Lets a scene component supply a SaveGame assigned in the inspector. GetSaveGame returns null
 * when no enabled override exists or when useDirectSaveGame is set.
 */
using Elrizo.Legends.Model.Metagame.Scripts;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    public class SaveGameOverride : MonoBehaviour
    {
        public SaveGame saveGame;
        public bool useDirectSaveGame;

        public SaveGame SaveGame
        {
            get { return useDirectSaveGame ? null : saveGame; }
        }

        public static SaveGame GetSaveGame()
        {
            var overrider = FindObjectOfType<SaveGameOverride>();

            if (overrider == null || overrider.isActiveAndEnabled == false)
                return null;

            return overrider.SaveGame;
        }
    }
}
