using Elrizo.Legends;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Tutorial;
using Elrizo.Legends.View.Screens.Transition;
using UnityEngine;
using Xunit;

namespace Legends.Tests
{
    // The metagame, the scene statics and the objects are process-wide.
    [Collection("Engine resources")]
    public class Tutorial
    {
        // A new slot, started as the slot screen starts it, plays the tutorial on the map. Its
        // completion (the tutorial's victory achievements, counted as the victory window counts them)
        // sends the next start to the hub, where the forest is open and the arena still waits for its
        // own achievement; in the forest run, the rewards panel's close on the map's hero bar starts
        // no orbs tutorial.
        [Fact]
        public void NewSlotPlaysTheTutorialAndItsCompletionOpensTheHubsAdventures()
        {
            var usingPackedAssets = MetaGameScene.usingPackedAssets;
            var portrait = new GameObject("Portrait").AddComponent<MapHeroBarPortraitComponent>();
            portrait.portraitContent = new GameObject("Content").AddComponent<RectTransform>();
            portrait.portraitContent.SetParent(portrait.transform, false);
            Metagame.Run(_ =>
            {
                try
                {
                    MetagameManager.StartGame(1);
                    var adventures = MetagameManager.instance.Player.AdventureManager;
                    Assert.Equal(SceneDB.GetScene("map"), TransitionSceneComponent.nextScene);
                    Assert.True(adventures.IsCurrentRunTutorial());

                    foreach (var achievement in adventures.AdventuresConfig.adventuresById["tutorial"].victoryAchievements)
                    {
                        MetagameManager.instance.Player.AchievementManager.IncrementProgress(achievement, 1);
                    }
                    MetagameManager.instance.SaveGameManager.DeleteRun(true);

                    MetagameManager.StartGame(1);
                    adventures = MetagameManager.instance.Player.AdventureManager;
                    Assert.Equal(SceneDB.GetScene("atlasGame"), TransitionSceneComponent.nextScene);
                    Assert.False(adventures.NeedsToPlayTutorial());
                    Assert.True(adventures.IsUnlocked("forest"));
                    Assert.False(adventures.IsUnlocked("arena"));

                    adventures.CreateNewAdventure("forest");
                    portrait.ShowMapTutorial();
                    Assert.Null(Object.FindObjectOfType<TutorialGuidedMap>());
                }
                finally
                {
                    Object.DestroyImmediate(portrait.gameObject);
                    TransitionSceneComponent.nextScene = null;
                    TransitionSceneComponent.bundleId = null;
                    MetaGameScene.usingPackedAssets = usingPackedAssets;
                }
            });
        }
    }
}
