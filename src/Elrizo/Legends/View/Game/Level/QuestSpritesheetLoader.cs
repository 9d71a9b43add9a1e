/*
 * On Awake, and only when packed assets are in use, makes the scene's spritesheet loader load the
 * current quest's sheet: the arena quest's id while an arena is being played, otherwise the id of
 * the map quest named by the last quest status.
 */
using Elrizo.Legends.Model.Metagame;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Level {
    public class QuestSpritesheetLoader : MonoBehaviour {
        private void Awake() {
            if (MetaGameScene.usingPackedAssets) {
                var questSpriteSheetName = MetagameManager.instance.Player.AdventureManager.IsPlayingArena ? 
                    MetagameManager.instance.ArenaManager.ArenaQuestDefinition().id :
                    MetagameManager.instance.MapManager.GetMapQuestDefinition(MetagameManager.instance.MapManager.LastQuestStatus.questName).id;
                
                var spriteSheetLoader = FindObjectOfType<SpaceRush.SpriteSheetLoader>();
                // Clearing first leaves this quest's sheet as the only name in the loader's list.
                spriteSheetLoader.spritesheetNames.Clear();
                spriteSheetLoader.spritesheetNames.Add(questSpriteSheetName);
                
                Debug.LogFormat("Spritesheet: Adding spritesheet {0} to be loaded", questSpriteSheetName);
            }
        }
    }
}
