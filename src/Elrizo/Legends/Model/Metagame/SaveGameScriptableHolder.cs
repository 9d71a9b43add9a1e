/*
 * An asset holding a SaveGame, creatable from the editor's Create asset menu.
 */
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame
{
    [CreateAssetMenu(fileName = "DefaultSaveGame", menuName = "Elrizo/Legends/CreateSaveGame")]    
    public class SaveGameScriptableHolder : ScriptableObject
    {
        public SaveGame savegame;
    }
}
