using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Dialogs;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Loot;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.Tutorial;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.View.Game.Dialogs;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Screens.Darkness;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Map.Screens.Rewards;
using Elrizo.Legends.View.Map.Screens.Store;
using Elrizo.Legends.View.Map.Screens.TeamManage;
using Elrizo.Legends.View.Screens.Transition;
using MoonSharp.Interpreter;
using UnityEngine;
using static UnityEngine.Object;
using CollectionExtensions = Elrizo.Legends.Utils.CollectionExtensions;

namespace Elrizo.Legends.Model.Metagame
{
    /// <summary>
    /// Derives from CinematicHelperBase, whose ProcessList is used below. It has no fields, so
    /// every member looks up its scene objects and managers again each time it is called or each
    /// time its item runs.
    /// </summary>
    [CinematicHelper(path = "Assets/Script/Model/Metagame/Cinematics/CinematicMapHelperGenerated.cs")]
    public class CinematicMapHelper : CinematicHelperBase
    {
        
        /// <summary>
        /// Uses GameObject.Find, which only finds active objects and returns null when no name
        /// matches.
        /// </summary>
        public GameObject FindGO(string name)
        {
            return GameObject.Find(name);
        }
        
        
        /// <summary>
        /// Waits on DOTween's clock instead of blocking the frame. The item counts as finished only
        /// when the interval completes.
        /// </summary>
        public CinematicItem Sleep(float time)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var start = Time.realtimeSinceStartup;
                Sequence sequence = DOTween.Sequence();
                // An empty sequence with a prepended interval does nothing but wait, so OnComplete
                // fires after time seconds. For example, Sleep(1.5f) ends the step 1.5 seconds
                // after it starts.
                sequence.PrependInterval(time).OnComplete(() =>
                {
                    item.isDone = true;
                });
                sequence.Play();
            });
        }
        
        /// <summary>
        /// Plays the shared FadeScreen fade and ends the step only when the fade tween completes,
        /// so following items start on a fully faded screen.
        /// </summary>
        public CinematicItem FadeScreenFX(bool fadeIn)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                // ShowFadeOut takes two flags where ShowFadeIn takes one. Both return a tween
                // whose OnComplete marks the item done.
                if(fadeIn)
                    MonoSingleton<FadeScreen>.Instance.ShowFadeIn(true).OnComplete(() => { item.isDone = true; });
                else
                    MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true, true).OnComplete(() => { item.isDone = true; });
            });
        }
        
        /// <summary>
        /// Completes at once. SetActive receives the negation of up, so up=true hides the curtain
        /// object and up=false shows it.
        /// </summary>
        public CinematicItem SetCurtain(bool up)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                // The music playlist is faded to volume 0 over 0.1 seconds in both directions.
                MasterAudio.FadePlaylistToVolume(0, 0.1f);
                MonoSingleton<NewMapManagerComponent>.Instance.curtain.SetActive(!up);
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Completes at once. After this item has run, anything reading isCinematicRunning on the
        /// cinematic manager sees false.
        /// </summary>
        public CinematicItem ExitCinematic()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning = false;
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Makes the cinematic camera follow a single group, with a window of 0.2/0.5/0.2/0.5. The
        /// look-at methods use 0.5 on all four sides.
        /// </summary>
        public CinematicItem CameraFollowGroup(UnitGroup group)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                // AddUnitGroupToFollow adds to what is already followed, as CameraLooksAtAllUnits
                // shows with three adds. Without this clear, earlier groups would stay in the
                // follow set.
                MonoSingleton<CameraBase>.Instance.cinematicCamera.ClearUnitGroupsToFollow();
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(@group);
                MonoSingleton<CameraBase>.Instance.SetCameraWindow(new CameraWindow(0.2f, 0.5f, 0.2f, 0.5f));
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Clears the follow set, then follows GoodSide, BadSide and OwnSide together with a
        /// symmetric window.
        /// </summary>
        public CinematicItem CameraLooksAtAllUnits()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.ClearUnitGroupsToFollow();
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(UnitGroup.GoodSide);
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(UnitGroup.BadSide);
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(UnitGroup.OwnSide);
                MonoSingleton<CameraBase>.Instance.SetCameraWindow(new CameraWindow(0.5f, 0.5f, 0.5f, 0.5f));
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Same steps as CameraFollowGroup, except that the window is 0.5 on every side.
        /// </summary>
        public CinematicItem CameraLooksAtGroup(UnitGroup groupToLookAt)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.ClearUnitGroupsToFollow();
                MonoSingleton<CameraBase>.Instance.cinematicCamera.AddUnitGroupToFollow(groupToLookAt);
                MonoSingleton<CameraBase>.Instance.SetCameraWindow(new CameraWindow(0.5f, 0.5f, 0.5f, 0.5f));
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// The position is a function, so it is evaluated when the item runs rather than when the
        /// cinematic is built. The camera is centred there and the step ends at once.
        /// </summary>
        public CinematicItem CameraStartsAtPosition(Func<Vector3> position)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CameraBase>.Instance.cinematicCamera.CenterCameraPosition(position());
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Finds the map camera by type on every run and toggles its cinematic mode. The step
        /// completes immediately.
        /// </summary>
        public CinematicItem SetCinematicMode(bool isCinematic)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                FindObjectOfType<NewMapCamera>().SetCinematicMode(isCinematic);
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Zooms the map camera toward a node. The type "OUT" multiplies orthographicSize by 1.2,
        /// "IN" divides it by 1.2, and any other string keeps the current size, so the call only
        /// recentres. The step ends when the camera's zoom callback fires.
        /// </summary>
        public CinematicItem CameraZoomMap(Func<string> typeFunc, Func<string> nodeIdFunc, Func<float> timeFunc)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var mapCamera = FindObjectOfType<NewMapCamera>();

                // Uses the node's full transform position, including its z.
                // CameraMoveToAndZoomNode instead keeps the camera's own z.
                var markOverNodePosition = MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(nodeIdFunc()).transform.position;
                var camera = mapCamera.GetComponent<Camera>();
                float _zoomValue = camera.orthographicSize;
                var type = typeFunc();
                // Example: a size of 5 becomes 6 for OUT and about 4.17 for IN.
                if (type == "OUT")
                {
                    _zoomValue = camera.orthographicSize * 1.2f;
                }
                else if (type == "IN")
                {
                    _zoomValue = camera.orthographicSize / 1.2f;
                }

                // DOKill stops any tween still running on the camera transform. Otherwise an
                // earlier move or shake could keep writing the position while the zoom runs.
                mapCamera.transform.DOKill();
                mapCamera.CameraZoomMap(_zoomValue, markOverNodePosition, timeFunc(), () =>
                {
                    item.isDone = true;
                });

            });
        }
        
        /// <summary>
        /// Pans without zooming. The target takes the node's x and y and the camera's current z, so
        /// depth is unchanged. The pan runs over timeFunc() seconds.
        /// </summary>
        public CinematicItem CameraMoveToNode(Func<string> nodeIdFunc, Func<float> timeFunc)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var mapCamera = FindObjectOfType<NewMapCamera>();
                mapCamera.heroMovingToQuest = false;
                var node = MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(nodeIdFunc());
                var newCameraPosition = new Vector3(node.transform.position.x, node.transform.position.y, mapCamera.transform.position.z);
                // Kills earlier transform tweens before the pan starts, so only this DOMove drives
                // the position.
                mapCamera.transform.DOKill();
                mapCamera.transform.DOMove(newCameraPosition, timeFunc()).OnUpdate(() =>
                {
                    mapCamera.transform.position = mapCamera.transform.position;
                }).OnComplete(() =>
                {
                    item.isDone = true;
                });

            });
        }
        
        /// <summary>
        /// Moves and zooms in one CameraZoomMap call with a factor of 1.1 instead of 1.2. The
        /// parameter order is node id first and type second, the reverse of CameraZoomMap.
        /// </summary>
        public CinematicItem CameraMoveToAndZoomNode(Func<string> nodeIdFunc, Func<string> typeFunc, Func<float> timeFunc)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var mapCamera = FindObjectOfType<NewMapCamera>();
                mapCamera.heroMovingToQuest = false;

                var node = MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(nodeIdFunc());
                // The target keeps the camera's z, so only x and y follow the node.
                var markOverNodePosition = new Vector3(node.transform.position.x, node.transform.position.y, mapCamera.transform.position.z);
                var camera = mapCamera.GetComponent<Camera>();
                float _zoomValue = camera.orthographicSize;
                var type = typeFunc();
                // Example: a size of 5 becomes 5.5 for OUT and about 4.55 for IN. Any other string
                // keeps 5.
                if (type == "OUT")
                {
                    _zoomValue = camera.orthographicSize * 1.1f;
                }
                else if (type == "IN")
                {
                    _zoomValue = camera.orthographicSize / 1.1f;
                }
                else
                {
                    _zoomValue = camera.orthographicSize;
                }

                mapCamera.CameraZoomMap(_zoomValue, markOverNodePosition, timeFunc(), () =>
                {
                    // Tweens on the camera transform are killed only after the zoom finishes,
                    // inside the callback. CameraZoomMap kills them before it starts.
                    camera.transform.DOKill();
                    item.isDone = true;
                });

            });
        }
        
        /// <summary>
        /// Starts the cinematic on the manager immediately, outside any queued sequence.
        /// </summary>
        public void ExecuteLightweightCinematic(Cinematic cinematic)
        {
            MonoSingleton<CinematicManagerComponent>.Instance.RunLightWeightCinematic(cinematic);
        }

        /// <summary>
        /// Starts the lightweight cinematic when this item runs and marks the item done as soon as
        /// the call returns. This step does not wait for anything the lightweight cinematic
        /// finishes later.
        /// </summary>
        public CinematicItem QueueLightweightCinematic(Cinematic cinematic)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<CinematicManagerComponent>.Instance.RunLightWeightCinematic(cinematic);
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Hides the map windows, waits 0.3 seconds, instantiates the notification prefab, and
        /// shows the windows again when the notification reports completion. If no
        /// UIMapWindowsVisualController exists, the step ends at once and nothing is shown.
        /// </summary>
        public CinematicItem ShowNotification(string prefabName)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var mapPanels = FindObjectOfType<UIMapWindowsVisualController>();
                if (mapPanels != null)
                {
                    mapPanels.HideMapWindows();

                    DOTween.Sequence().PrependInterval(0.3f).OnComplete(() =>
                    {
                        // The prefab must have a TutorialNotificationController in its children.
                        // Its completion callback is the only path that finishes this item.
                        GameObject obj = (GameObject) GameObject.Instantiate(DataHelper.LoadNotificationPrefab(prefabName));
                        obj.GetComponentInChildren<TutorialNotificationController>().SetOnNotificationCompletedCallback(() =>
                        {
                            item.isDone = true;
                            if (mapPanels != null)
                            {
                                mapPanels.ShowMapWindows();
                            }
                        });
                    });
                }
                else
                {
                    item.isDone = true;
                }
            });
        }

        /// <summary>
        /// Coroutine that waits for the end of the frame, hides the map windows, then waits one
        /// second.
        /// </summary>
        System.Collections.IEnumerator HideMapHud(UIMapWindowsVisualController hud)
        {
            yield return new WaitForEndOfFrame();
            hud.HideMapWindows();
            yield return new WaitForSeconds(1);
        }
        
        /// <summary>
        /// Shakes the map camera position with strength 0.25, vibrato 20 and randomness 90. The
        /// step finishes when the shake tween completes.
        /// </summary>
        public CinematicItem ShakeCamera(float duration)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var mapCamera = FindObjectOfType<NewMapCamera>();
                // The last two DOTween flags turn snapping off and fade-out on, so the shake eases
                // down toward its end.
                mapCamera.transform.DOShakePosition(duration, .25f, 20, 90, false,true).OnComplete(() =>
                {
                    item.isDone = true;
                });
            });
        }
        
        /// <summary>
        /// Same shake, but the step ends immediately, so later items run while the camera is still
        /// shaking.
        /// </summary>
        public CinematicItem ShakeCameraInstant(float duration)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var mapCamera = FindObjectOfType<NewMapCamera>();
                var tween = mapCamera.transform.DOShakePosition(duration, .25f, 20, 90, false,true);
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Looks up the object in the cinematic id registry. A miss logs a warning that includes
        /// the id and returns null rather than throwing.
        /// </summary>
        public GameObject FindCinematicGO(string cinematicId)
        {
            var go = MonoSingleton<CinematicIdsManagerComponent>.Instance.Find(cinematicId);
            if (go == null)
            {
                Debug.LogWarningFormat("Could not find cinematicEntity with cinematicId: {0}", cinematicId);
                return null;
            }

            return go;
        }
        

        /// <summary>
        /// Spawns the named effect at a world position through FXManager, at call time rather than
        /// as a queued step.
        /// </summary>
        [InstantCinematic]
        public void AddFxToPositionI(string fxName, Vector3 position)
        {
            MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToPosition(fxName, position);
        }
        
        
        /// <summary>
        /// The map manager's ShowComment takes the colours first and the text third, so the
        /// arguments are reordered here.
        /// </summary>
        [InstantCinematic]
        public void ShowCommentI(String commentString, Color color, Color outLineColor, float time)
        {
            MonoSingleton<NewMapManagerComponent>.Instance.ShowComment(color, outLineColor, commentString, time);
        }
        
        
        /// <summary>
        /// Adds lootNum to the guild's loot immediately.
        /// </summary>
        [InstantCinematic]
        public void AddLootI(int lootNum)
        {
            MetagameManager.instance.GuildManager.AddLoot(lootNum);
        }
        
        
        /// <summary>
        /// Adds fameNum to the guild's fame immediately.
        /// </summary>
        [InstantCinematic]
        public void AddFameI(int fameNum)
        {
            MetagameManager.instance.GuildManager.AddFame(fameNum);
        }
        
        
        /// <summary>
        /// Adds gemNum to the guild's gems immediately.
        /// </summary>
        [InstantCinematic]
        public void AddGemsI(int gemNum)
        {
            MetagameManager.instance.GuildManager.AddGems(gemNum);
        }
        

        /// <summary>
        /// Makes the dialog current, starts it and shows it. The step ends only from the dialog
        /// view's completion callback.
        /// </summary>
        public CinematicItem ShowDialogInstance(Dialog dialog)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                // The input blocker is switched off while the dialog is open and back on in the
                // callback. Map dragging is paused and restored the same way when a camera exists.
                MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);
                var mapCamera = FindObjectOfType<NewMapCamera>();
                if (mapCamera != null)
                {
                    mapCamera.draggingAllowed = false;
                }
                
                // CurrentDialog is set before Start. PrintResults later writes a reward challenge
                // onto whichever dialog is current.
                MetagameManager.instance.DialogManager.CurrentDialog = dialog;
                dialog.Start();
                MonoSingleton<DialogViewManager>.Instance.ShowDialog(() =>
                {
                    MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(true);
                    item.isDone = true;
                    if (mapCamera != null)
                    {
                        mapCamera.draggingAllowed = true;
                    }
                });
            });
        }


        /// <summary>
        /// Kills tweens on the camera transform, then zooms to orthographic size 3.5 around the
        /// camera's current position over 1.5 seconds. The step ends when the zoom callback fires.
        /// </summary>
        public CinematicItem ZoomMapOnSelectedSpotInstance()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var mapCamera = FindObjectOfType<NewMapCamera>();
                mapCamera.transform.GetComponent<Camera>().transform.DOKill();
                mapCamera.CameraZoomMap(3.5f, mapCamera.transform.position, 1.5f, () =>
                {
                    item.isDone = true;
                });
            });
        }

        
        /// <summary>
        /// Returns the node that map logic treats as current. CustomTravelNewNode overwrites this
        /// value.
        /// </summary>
        public MapNodeDataComponent CurrentNode()
        {
            return MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.currentNode;
        }
        
        
        /// <summary>
        /// Ephemeral quests read MapManager.LastQuestStatus. All other quests read the status
        /// stored in the current node's runtime data.
        /// </summary>
        public MapQuestStatus CurrentQuestStatus()
        {
            if (MetagameManager.instance.MapManager.IsEphemeralQuest)
                return MetagameManager.instance.MapManager.LastQuestStatus;

            return MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.currentNode.runtime.questStatus;
        }

        
        /// <summary>
        /// Creates a hero from the archetype, then adds it to the map hero bar and refreshes the
        /// party token, so the map shows the new member at once. Returns the created hero.
        /// </summary>
        [InstantCinematic]
        public Hero AddHeroI(string archetype, string name)
        {
            var hero = MetagameManager.instance.HeroManager.AddHero(archetype);
            MonoSingleton<NewMapManagerComponent>.Instance.heroBar.AddHero(hero);
            MonoSingleton<NewMapManagerComponent>.Instance.partyToken.UpdateHeroes();
            return hero;
        }
        
        
        /// <summary>
        /// Wraps a MoonSharp closure in a ResultProvider through a new ResultLuaHelper.
        /// </summary>
        public ResultProvider Result(Closure closure)
        {
            var luaHelper = new ResultLuaHelper();
            return luaHelper.Result(closure);
        }

        
        /// <summary>
        /// Evaluates the provider with the given parameters into concrete results. Nothing is
        /// executed here.
        /// </summary>
        public List<Result> InstantiateResults(ResultProvider provider, Dictionary<string, object> param)
        {
            return provider.Get(param);
        }

        
        /// <summary>
        /// Places the results on the current dialog as a RewardChallengeProxy, replacing any
        /// earlier challenge, and returns an empty string. DialogManager.CurrentDialog must be set,
        /// as ShowDialogInstance does, or the property access throws.
        /// </summary>
        public string PrintResults(List<Result> results)
        {
            MetagameManager.instance.DialogManager.CurrentDialog.challenge = new RewardChallengeProxy() {results = results};
            return "";
        }

        
        /// <summary>
        /// Calls Execute on each result in list order. An empty list does nothing.
        /// </summary>
        public void ExecuteResult(List<Result> results)
        {
            foreach (var result in results)
            {
                result.Execute();
            }
        }
        

        /// <summary>
        /// Builds results from the provider and executes them at once, with no display step in
        /// between.
        /// </summary>
        [InstantCinematic]
        public void InstantiateAndExecuteResultI(ResultProvider provider, Dictionary<string, object> param)
        {
            var results = InstantiateResults(provider, param);
            ExecuteResult(results);
        }
        
        /// <summary>
        /// Returns the first hero, in GetAllHeroes order, that matches the tag, or null when none
        /// does.
        /// </summary>
        public Hero HeroByTag(string tag)
        {
            return MetagameManager.instance.HeroManager.GetAllHeroes().FirstOrDefault(hero => hero.MatchesTag(tag));
        }
        
        
        /// <summary>
        /// Indexes into the current heroes. An index at or past the count returns null; for
        /// example, index 3 with three heroes gives null.
        /// </summary>
        public Hero HeroByIndex(int heroIndex)
        {
            var heroes = MetagameManager.instance.HeroManager.GetAllHeroes();
            return heroIndex < heroes.Count ? heroes[heroIndex] : null;
        }
        
        
        /// <summary>
        /// Picks the first hero whose definition has a LEGEND state that converts to true, reading
        /// a missing state as 0. First throws InvalidOperationException when no hero qualifies.
        /// </summary>
        public Hero GetLegend()
        {
            var legend = MetagameManager.instance.HeroManager.GetAllHeroes().First(unit =>
                Elrizo.Legends.Utils.Util.FloatToBool(unit.unitDefinition.states.GetValueOrDefault("LEGEND", 0)));
            return legend;
        }


        /// <summary>
        /// Current party in the order the hero manager returns it.
        /// </summary>
        public List<Hero> Party()
        {
            return MetagameManager.instance.HeroManager.GetAllHeroes();
        }


        /// <summary>
        /// Current heroes come first, then old heroes, in a new list. A hero that appears in both
        /// lists is included twice.
        /// </summary>
        public List<Hero> GetOldAndCurrentParty()
        {
            return MetagameManager.instance.HeroManager.GetAllHeroes().Concat(MetagameManager.instance.HeroManager.GetOldHeroes()).ToList();
        }
        
        
        /// <summary>
        /// Copies the party, then removes random members until no more than cant remain. A party
        /// already that small is returned whole. For example, five heroes with cant 3 lose two
        /// chosen at random.
        /// </summary>
        public List<Hero> PartyRandom(int cant)
        {
            var list = MetagameManager.instance.HeroManager.GetAllHeroes().ToList();
            while (list.Count > cant)
            {
                list.Remove(list.Random());
            }
            return list;
        }
        
        
        /// <summary>
        /// Parses a Lua table into a Challenge through a new ChallengeLuaHelper.
        /// </summary>
        public Challenge Challenge(Table table)
        {
            var luaHelper = new ChallengeLuaHelper();
            return luaHelper.ParseChallenge(table);
        }
        
        
        /// <summary>
        /// Forwards to the map game logic's ForceReturn.
        /// </summary>
        public void ForceGoBack()
        {
            MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.ForceReturn();
        }
        
        
        public IGuildManager Guild()
        {
            return MetagameManager.instance.GuildManager;
        }
        
        
        /// <summary>
        /// Sets game over, then starts a fade-out after a 0.6 second delay. Only when the fade
        /// completes are the save cleared, the MetagameManager instance dropped and the
        /// fullMetagame scene loaded.
        /// </summary>
        [InstantCinematic]
        public void TriggerDefeatHandlerI()
        {
            MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.gameOver = true;
            MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true, true).SetDelay(0.6f).OnComplete(() =>
            {
                // After this line, any code that reads MetagameManager.instance gets null until
                // something assigns it again. That is why it runs last, just before the
                // transition.
                SaveGameManager.ClearSave();
                MetagameManager.instance = null;
                TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("fullMetagame"));
            });
        }
        
        
        /// <summary>
        /// Deactivates the hero bar and inventory panel objects when they are found. Missing ones
        /// are skipped, and FindObjectOfType ignores inactive objects, so a repeated call finds
        /// nothing more to do.
        /// </summary>
        [InstantCinematic]
        public void HideHeroBarAndInventoryI()
        {
            var heroBar = FindObjectOfType<MapHeroBarComponent>();
            if (heroBar != null)
            {
                heroBar.gameObject.SetActive(false);
            }

            var inventory = FindObjectOfType<UIInventoryPanel>();
            if (inventory != null)
            {
                inventory.gameObject.SetActive(false);
            }
        }
        
        
        /// <summary>
        /// Plain lookup. Use NodeSafe when a missing node should stop the script with an exception
        /// naming the id.
        /// </summary>
        public MapNodeDataComponent Node(string id)
        {
            return MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(id);
        }
        
        
        /// <summary>
        /// Throws a plain Exception that includes the id when the lookup returns null.
        /// </summary>
        public MapNodeDataComponent NodeSafe(string id)
        {
            var node = MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(id);
            if (node == null)
            {
                throw new Exception("Cant find node with id " + id);
            }

            return node;
        }
        
        
        /// <summary>
        /// Hands the cinematic to the map manager's queue instead of running it now.
        /// </summary>
        public void QueueCinematic(Cinematic cinematic)
        {
            MonoSingleton<NewMapManagerComponent>.Instance.QueueCinematic(cinematic);
        }

        
        /// <summary>
        /// Applies the predicate to every quest status and returns the matches as a new list.
        /// </summary>
        public List<MapQuestStatus> FilterQuests(Func<MapQuestStatus, bool> filter)
        {
            return MetagameManager.instance.MapManager.GetAllQuestStatuses().Where(filter).ToList();
        }

        
        /// <summary>
        /// Forwards to the inventory manager's check for the item id.
        /// </summary>
        public bool HasItemInInventory(string itemId)
        {
            return MetagameManager.instance.InventoryManager.HasItemInInventory(itemId);
        }

        
        /// <summary>
        /// Consumes the item, then refreshes the inventory panel with a default request so the
        /// panel shows the new contents.
        /// </summary>
        public void ConsumeInventoryItem(string itemId)
        {
            MetagameManager.instance.InventoryManager.ConsumeInventoryItem(itemId);
            MonoSingleton<UIInventoryPanel>.Instance.Refresh(new UIInventoryRefreshRequest());
        }

        
        /// <summary>
        /// Broadcasts a usedItemActive event to all map handlers, with the item id stored in the
        /// context under the key itemId.
        /// </summary>
        public void NotifyActiveItemUse(string itemId)
        {
            var context = new AbilityContext();
            context.SetObject("itemId", itemId);
            MetagameManager.instance.MapManager.DispatchEventToAllHandlers("usedItemActive", context);
        }

        
        /// <summary>
        /// Builds store content from a Lua table whose values are entry tables with id, amount and
        /// price fields. Amount and price are truncated by the int cast, so 2.7 becomes 2.
        /// </summary>
        public StoreContent StoreContent(Table table)
        {
            var content = new StoreContent();
            content.content = new List<StoreContent.StoreItem>();
            foreach (var atable in table.Values.Select(value => value.Table))
            {
                var itemId = atable.Get("id").String;
                var quantity = (int)atable.Get("amount").Number;
                var price = (int)atable.Get("price").Number;
                var storeItem = new StoreContent.StoreItem()
                {
                    item = MetagameManager.instance.InventoryManager.GetItemDefinition(itemId),
                    price = price,
                    quantity = quantity
                };
            
                content.content.Add(storeItem);
            }

            return content;
        }

        
        /// <summary>
        /// Opens the store panel from a configuration table that is read only when the item runs.
        /// The keys are reRollPrice and provider, plus skipPersistence, lootTable, context and key,
        /// which are read only when no provider is given. The step ends from the panel's close
        /// callback, after the provider's Done.
        /// </summary>
        public CinematicItem ShowStoreNew(Func<Table> tableFunc)
        {
            return new CinematicItemWithDelegate((manager, item) =>
                {
                    var table = tableFunc();

                    // The config entry holds a function, which is called on every run, so the
                    // default price reflects the config at that moment.
                    int defaultReRollPrice = MetagameManager.instance.MapManager.Config.GetConfig<Func<int>>("stores.reRollPrice")();
                    int reRollPrice = table.TableValue("reRollPrice", defaultReRollPrice);                    
                    var storeContentProvider = table.TableValue<IStoreContentProvider>("provider", null);
                    if (storeContentProvider == null)
                    {
                        bool skipPersistence = table.TableValue("skipPersistence", false);
                        var lootTable = table.TableValue<Table>("lootTable");
                        // The context defaults to the last quest status's context, cast to
                        // IAbilityContext.
                        var context = table.TableValue("context", (IAbilityContext)(MetagameManager.instance.MapManager.LastQuestStatus.context));
                        string key = table.TableValue("key", defaultValue: "default");
                        // skipPersistence sets both context and key to null. StoreContentProvider
                        // then also leaves the provider's key null.
                        if (skipPersistence)
                        {
                            context = null;
                            key = null;
                        }
                        // With the key "forest", the provider key becomes STORE-CONTENT-forest.
                        // With no key, it becomes STORE-CONTENT-default.
                        storeContentProvider = StoreContentProvider(context, key, lootTable);
                    }

                    MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);
                    var mapCamera = FindObjectOfType<NewMapCamera>();
                    if (mapCamera != null)
                    {
                        mapCamera.draggingAllowed = false;
                    }

                    var storeGo = GameObject.Find("StoreManagePanel");
                    // Passing true lets GetComponentInChildren find the UIStorePanel even when it
                    // sits on an inactive child.
                    var store = storeGo.GetComponentInChildren<UIStorePanel>(true);
                    store.SetupStorePanel(storeContentProvider, reRollPrice, () =>
                    {
                        // Done is called on the provider before the item completes and dragging is
                        // restored.
                        storeContentProvider.Done();
                        item.isDone = true;
                        if (mapCamera != null)
                        {
                            mapCamera.draggingAllowed = true;
                        }
                        
                    });
                    store.OpenWindow();
                        
                }
            );
        }
        
        
        /// <summary>
        /// Adapts a plain content function to ShowStoreNew. It builds a table holding a
        /// PersistentStoreContentProvider with only a generator set, and a reRollPrice of -1.
        /// </summary>
        public CinematicItem ShowStore(Script script, Func<StoreContent> storeContentFunc)
        {
            return ShowStoreNew(() =>
            {
                var table = new Table(script);
                table.Set("provider", DynValue.FromObject(script, new PersistentStoreContentProvider()
                {
                    generator = storeContentFunc
                }));
                table.Set("reRollPrice", DynValue.NewNumber(-1));
                return table;
            });
        }

        
        /// <summary>
        /// Loads the buff store list from the scenario bundle, picks the asset for kind, and opens
        /// the buff store with an adapter sized to the current party. The step ends when the
        /// panel's callback fires.
        /// </summary>
        public CinematicItem ShowBuffStore(string kind)
        {
            return new CinematicItemWithDelegate((manager,  item) =>
            {
                var storeList = AssetBundleManager.LoadAsset<BuffStoreAssetList>("scenario", "BuffStoreAssetList");
                var asset = storeList.Find(kind, null);
                MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);
                var mapCamera = FindObjectOfType<NewMapCamera>();
                if (mapCamera != null)
                {
                    mapCamera.draggingAllowed = false;
                }
                
                var adapter = new BuffStoreModelAdapter(asset, MetagameManager.instance.HeroManager.PartySize);
                var store = FindObjectOfType<UIBuffStorePanel>();
                store.SetupStorePanel(adapter, () =>
                {
                    item.isDone = true;
                    if (mapCamera != null)
                    {
                        mapCamera.draggingAllowed = true;
                    }
                });
                store.OpenWindow();
            });
        }
        
        
        /// <summary>
        /// Opens the team management panel with newly created candidate heroes. When the panel
        /// reports the original and final line-ups, the hero manager records them and
        /// afterManageFunc learns whether anyone joined. The party token, hero bar, input blocker
        /// and dragging are then refreshed, and finally the step ends.
        /// </summary>
        public CinematicItem ShowTeamManage(Func<string> title, Func<List<string>> candidatesListFunc, Action<bool> afterManageFunc = null)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);
                var mapCamera = FindObjectOfType<NewMapCamera>();
                if (mapCamera != null)
                {
                    mapCamera.draggingAllowed = false;
                }
                // Each candidate string becomes a new Hero through CreateHero. The list is built
                // when the item runs, not when it is queued.
                List<Hero> candidates = candidatesListFunc().Select(MetagameManager.instance.HeroManager.CreateHero).ToList();
                var storeGo = GameObject.Find("TeamManagePanelNew");
                var teamManagePanel = storeGo.GetComponent<UITeamManage>();
                teamManagePanel.SetupUITeamManage(title() , candidates, (origHeroes, finalHeroes) =>
                {
                    MetagameManager.instance.HeroManager.AfterRecruit(origHeroes, finalHeroes);
                    // heroesAdded is true when at least one final hero was not among the
                    // originals. For example, going from [A, B] to [A, C] gives true, while
                    // removals alone give false.
                    bool heroesAdded = finalHeroes.Any(hero => !origHeroes.Contains(hero));
                    // afterManageFunc is optional, and the null-conditional call skips it when it
                    // is absent.
                    afterManageFunc?.Invoke(heroesAdded);
                    MonoSingleton<NewMapManagerComponent>.Instance.partyToken.UpdateHeroes();
                    MonoSingleton<NewMapManagerComponent>.Instance.UpdateMapHeroBar();
                    MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(true);
                    item.isDone = true;
                    if (mapCamera != null)
                    {
                        mapCamera.draggingAllowed = true;
                    }
                });
                teamManagePanel.OpenWindow();
            });
        }
        
        
        /// <summary>
        /// requirementFunc receives a tag tester bound to each hero and returns whether that hero
        /// qualifies. This lets one requirement combine several tags, such as having tag A but not
        /// tag B. Matching heroes keep party order.
        /// </summary>
        public List<Hero> HeroesWithRequirements(Func<Func<string, bool>, bool> requirementFunc)
        {
            var matchingHeroes = new List<Hero>();
            foreach (var hero in MetagameManager.instance.HeroManager.GetAllHeroes())
            {
                if (requirementFunc((s) => hero.MatchesTag(s)))
                {
                    matchingHeroes.Add(hero);
                }
            }

            return matchingHeroes;
        }
        
        
        /// <summary>
        /// Runs the base class's ProcessList with Hero as the element type.
        /// </summary>
        public bool ProcessListHero(Table table)
        {
            return ProcessList<Hero>(table);
        }

        
        /// <summary>
        /// Creates a persistent provider whose key is STORE-CONTENT- plus the suffix, or null when
        /// the suffix is null. The loot table is parsed only when the generator is invoked, not
        /// here.
        /// </summary>
        public IStoreContentProvider StoreContentProvider(IAbilityContext context, string keySuffix, Table table)
        {
            return new PersistentStoreContentProvider()
            {
                context = context,
                key = keySuffix != null ? ("STORE-CONTENT-" + keySuffix) : null,
                generator = () => StoreContentFromLootTable(table)
            };
        }
        
        
        /// <summary>
        /// Same as the three-argument form, using the last quest status's context.
        /// </summary>
        public IStoreContentProvider StoreContentProvider(string key, Table table)
        {
            return StoreContentProvider(MetagameManager.instance.MapManager.LastQuestStatus.context, key, table);
        }

        
        /// <summary>
        /// Parses a Lua loot table, takes one roll through Get, and turns each rolled item into a
        /// store entry priced at its definition's baseCost.
        /// </summary>
        public StoreContent StoreContentFromLootTable(Table table)
        {
            var content = new StoreContent();
            content.content = new List<StoreContent.StoreItem>();

            var builder = new LootTableLuaLoader();
            // References to sub-lists inside the table resolve to the inventory's named loot
            // tables through this callback.
            builder.sublistGeneratorProvider = (sub) =>
                MetagameManager.instance.InventoryManager.GetLootTable(sub).ItemGenerator;
            var lootTable = builder.ParseLootTable(table);
            var actual = lootTable.Get();
            foreach (var item in actual.GetItems())
            {
                var itemId = item.itemId;
                var quantity = item.quantity;
                var itemDefinition = MetagameManager.instance.InventoryManager.GetItemDefinition(itemId);
                var price = itemDefinition.baseCost;
                var storeItem = new StoreContent.StoreItem()
                {
                    item = itemDefinition,
                    price = price,
                    quantity = quantity
                };
            
                content.content.Add(storeItem);
            }

            return content;
        }
        
        
        /// <summary>
        /// Writes one line per entry, for example "I: potion, Q: 2, P: 50". Empty content gives an
        /// empty string.
        /// </summary>
        public string PrintStoreContent(StoreContent storeContent)
        {
            var builder = new System.Text.StringBuilder();
            foreach (var storeItem in storeContent.content)
            {
                builder.AppendFormat("I: {0}, Q: {1}, P: {2}\n", storeItem.item.id, storeItem.quantity, storeItem.price);
            }

            return builder.ToString();
        }
        
        
        /// <summary>
        /// Current darkness level from the map manager.
        /// </summary>
        public int DarknessLevel()
        {
            return MetagameManager.instance.MapManager.DarknessLevel;
        }

        
        /// <summary>
        /// Applies a signed change to the darkness level through the map manager.
        /// </summary>
        public void ChangeDarkness(int darknessDelta)
        {
            MetagameManager.instance.MapManager.ChangeDarkness(darknessDelta);
        }


        /// <summary>
        /// Returns a new filtered list and leaves originList unchanged.
        /// </summary>
        public List<Hero> FilterHero(List<Hero> originList, Func<Hero, bool> filter)
        {
            return originList.Where(filter).ToList();
        }


        /// <summary>
        /// Returns a new filtered list of nodes and leaves originList unchanged.
        /// </summary>
        public List<MapNodeDataComponent> FilterNodes(List<MapNodeDataComponent> originList, Func<MapNodeDataComponent, bool> filter)
        {
            return originList.Where(filter).ToList();
        }


        /// <summary>
        /// Moves to the adventure named metagame- plus the loaded level plus one, so level 2 leads
        /// to metagame-3. It then clears quest statuses and saves before loading the scene, so the
        /// stored game already points at the new adventure with no quest statuses.
        /// </summary>
        [InstantCinematic]
        public void GoToNextAdventureI()
        {
            var nextAdvLevel = MetagameManager.instance.GameManager.LoadedAdventureConfig.level + 1;
            MetagameManager.instance.GameManager.CurrentAdventure = "metagame-" + nextAdvLevel;
            MetagameManager.instance.MapManager.ClearQuestStatuses();
            MetagameManager.instance.SaveGameManager.Save();
            MonoSingleton<NewMapManagerComponent>.Instance.LoadAdventureMetagameSceneFromCinematic();
        }


        /// <summary>
        /// Parses results straight from a table and executes them at once, without a provider or
        /// parameters.
        /// </summary>
        public void ImmediateResults(Table table)
        {
            var helper = new ResultLuaHelper();
            var results = helper.ParseResults(table);
            ExecuteResult(results);
        }


        /// <summary>
        /// Counts how many times the quest has been assigned across the whole game.
        /// </summary>
        public int CountAssignedQuestsInGame(string questId)
        {
            return MetagameManager.instance.MapManager.CountQuestsInGame(questId);
        }


        /// <summary>
        /// Counts how many times the quest has been assigned in the current adventure.
        /// </summary>
        public int CountAssignedQuestsInAdventure(string questId)
        {
            return MetagameManager.instance.MapManager.CountQuestsInAdventure(questId);
        }


        /// <summary>
        /// True when the quest has been assigned at least once in the current adventure. The
        /// game-wide count is not consulted.
        /// </summary>
        public bool IsAsignedQuest(string questId)
        {
            return CountAssignedQuestsInAdventure(questId) > 0;
        }


        /// <summary>
        /// Matches on questName and returns the first match, or null when there is none.
        /// </summary>
        public MapQuestStatus QuestStatus(string id)
        {
            return MetagameManager.instance.MapManager.GetAllQuestStatuses().FirstOrDefault(status => status.questName == id);
        }


        /// <summary>
        /// Evaluates the provider with an empty parameter dictionary and logs one line per result
        /// with its kind, target name, string value and numeric value. When the target is null, the
        /// name prints as empty.
        /// </summary>
        public CinematicItem DebugShowResults(Func<ResultProvider> resultsProviderFunc)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var results = resultsProviderFunc().Get(new Dictionary<string, object>());
                var builder = new System.Text.StringBuilder();
                foreach (var res in results)
                {
                    var desc = res.Description;
                    builder.AppendFormat("kind: {0} - target:{1} - stringValue:{2} - intValue:{3}\n", desc.kind, desc.target?.Name, desc.stringValue, desc.value);
                }

                Debug.LogFormat("RESULTS: \n{0}", builder.ToString());
                item.isDone = true;
            });
        }


        /// <summary>
        /// Party level as computed by the hero manager.
        /// </summary>
        public int PartyLevel()
        {
            return MetagameManager.instance.HeroManager.PartyLevel;
        }


        /// <summary>
        /// Party stars as computed by the hero manager.
        /// </summary>
        public int PartyStars()
        {
            return MetagameManager.instance.HeroManager.PartyStars;
        }
        
        
        /// <summary>
        /// Maps the rounded level stat to stars through a fixed table: level 1 gives 0, level 2
        /// gives 1 and level 3 gives 3. A level stat of 2.4 rounds to 2 and yields 1 star.
        /// </summary>
        public int HeroStars(Hero hero)
        {
            var level = Mathf.RoundToInt(hero.stats.GetStatValue("level"));
            return new[] { 0, 1, 3 }[level - 1];
        }

        
        /// <summary>
        /// Forwards to the hero's offset for the given stat.
        /// </summary>
        public float GetHeroStatOffset(Hero hero, string statId)
        {
            return hero.GetStatOffset(statId);
        }

        
        /// <summary>
        /// Number of heroes in the party, according to the hero manager.
        /// </summary>
        public int PartySize()
        {
            return MetagameManager.instance.HeroManager.PartySize;
        }


        /// <summary>
        /// Total for the category, as computed by the hero manager.
        /// </summary>
        public int CategoryTotal(string category)
        {
            return MetagameManager.instance.HeroManager.CategoryTotal(category);
        }


        /// <summary>
        /// Builds results from the provider and parameter functions when the item runs, then shows
        /// them in the rewards panel under the title key. The step ends from the panel's callback.
        /// </summary>
        public CinematicItem ShowRewards(string titleKey, Func<ResultProvider> providerFunc, Func<Dictionary<string, object>> paramFunc)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);
                var mapCamera = FindObjectOfType<NewMapCamera>();
                if (mapCamera != null)
                {
                    mapCamera.draggingAllowed = false;
                }
                
                var provider = providerFunc();
                var dict = paramFunc();
                var results = InstantiateResults(provider, dict);
                var panel = FindObjectOfType<UIRewardsPanel>();
                panel.SetUp(titleKey, results, () =>
                {
                    item.isDone = true;
                    if (mapCamera != null)
                    {
                        mapCamera.draggingAllowed = true;
                    }
                });
                panel.OpenWindow();
            });
        }


        /// <summary>
        /// Instantiates the comic prefab and waits for its ComicController to report completion
        /// before ending the step.
        /// </summary>
        public CinematicItem ShowComic(string prefabName)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(false);
                var mapCamera = FindObjectOfType<NewMapCamera>();
                if (mapCamera != null)
                {
                    mapCamera.draggingAllowed = false;
                }
                
                GameObject obj = (GameObject) GameObject.Instantiate(DataHelper.LoadComicPrefab(prefabName));
                obj.GetComponentInChildren<ComicController>().SetOnComicCompletedCallback(() =>
                {
                    // The UISoundsFX bus is unmuted only when sound effects are enabled in the
                    // options. After that, the input blocker and dragging are restored.
                    if (SROptions.Current.DefaultContainer.IsSoundFXOn)
                    {
                        MasterAudio.UnmuteBus("UISoundsFX", true);
                    }
                    MonoSingleton<NewMapManagerComponent>.Instance.blockAllInputCanvas.SetActive(true);
                    item.isDone = true;
                    if (mapCamera != null)
                    {
                        mapCamera.draggingAllowed = true;
                    }
                });
            });
        }

        
        /// <summary>
        /// Attaches the AmbushSign prefab to the first unit on the party token at a local offset of
        /// (-0.22, 0.8, 0), plays the ambush sound, and finishes at once. The party token needs at
        /// least one unit in unitsOnMap.
        /// </summary>
        public CinematicItem ShowAmbushAlert()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var prefab = AssetBundleManager.LoadAsset<GameObject>("scenario", "AmbushSign");
                var token = FindObjectOfType<PartyTokenComponent>();
                // Parenting to the unit's transform makes the sign move with that unit.
                var go = GameObject.Instantiate(prefab, token.unitsOnMap[0]);
                go.transform.localPosition = new Vector3(-0.22f, 0.8f, 0);
                MasterAudio.PlaySound("krl_sfx_mapGeneric_ambush");
                item.isDone = true;
            });
        }

        
        /// <summary>
        /// Shows the guided map tutorial with the given name.
        /// </summary>
        public void ShowMapTutorial(string name)
        {
            TutorialGuidedMap.ShowTutorialByName(name);
        }


        /// <summary>
        /// Forwards to the map manager, which returns the status for the replacement quest.
        /// </summary>
        public MapQuestStatus ReplaceQuest(MapQuestStatus oldQuest, MapQuestDefinition newQuestDefinition)
        {
            return MonoSingleton<NewMapManagerComponent>.Instance.ReplaceQuest(oldQuest, newQuestDefinition);
        }
        
        
        /// <summary>
        /// Quest definition for the id, as returned by the map manager.
        /// </summary>
        public MapQuestDefinition QuestDefinition(string questId)
        {
            return MetagameManager.instance.MapManager.GetMapQuestDefinition(questId);
        }


        /// <summary>
        /// Instantiates a prefab from the scenario bundle as a child of the node's transform, then
        /// calls ResetLocal on the new instance's transform.
        /// </summary>
        public void SpawnPrefab(string id, MapNodeDataComponent node)
        {
            var prefab = AssetBundleManager.LoadAsset<GameObject>("scenario", id);
            var instance = GameObject.Instantiate(prefab, node.transform);
            instance.transform.ResetLocal();
        }


        /// <summary>
        /// When either node is null, logs both ids, writing "null" for a missing one, and then
        /// still passes both nodes to DistanceBetweenNodes.
        /// </summary>
        public float NodeDistance(MapNodeDataComponent n1, MapNodeDataComponent n2)
        {
            if (n1 == null || n2 == null)
            {
                var id1 = n1 == null ? "null" : n1.nodeId;
                var id2 = n2 == null ? "null" : n2.nodeId;
                Debug.LogError("NodeDistance: node was null - (" + id1 + ", " + id2 + ")");
            }

            return MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.DistanceBetweenNodes(n1, n2);
        }

        
        /// <summary>
        /// Logs the raw ids here when a lookup fails. NodeDistance then logs again, with "null" in
        /// place of the missing node.
        /// </summary>
        public float NodeDistanceById(string nodeId1, string nodeId2)
        {
            var node1 = MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(nodeId1);
            var node2 = MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(nodeId2);
            if (node1 == null || node2 == null)
            {
                Debug.LogError("NodeDistanceByID: node was null - (" + nodeId1 + ", " + nodeId2 + ")");
            }

            return NodeDistance(node1, node2);
        }


        /// <summary>
        /// First DarknessBar found in the scene, or null when none is active.
        /// </summary>
        public DarknessBar DarknessBar()
        {
            return FindObjectOfType<DarknessBar>();
        }


        /// <summary>
        /// Reads the map game logic's isReenter flag.
        /// </summary>
        public bool IsReenter()
        {
            return MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.isReenter;
        }


        /// <summary>
        /// Asks the map game logic to re-enter the current node.
        /// </summary>
        public void ReenterNode()
        {
            MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.Reenter();
        }
        

        /// <summary>
        /// Creates a status for questName with null as the second argument. It registers the status
        /// first, then enqueues it as ephemeral, and returns that same status object.
        /// </summary>
        public MapQuestStatus EnqueueEphemeralQuest(string questName)
        {
            var status = MapQuestStatus.Create(questName, null);
            MetagameManager.instance.MapManager.AddQuestStatus(status);
            MetagameManager.instance.MapManager.EnqueueEphemeralQuest(status);
            return status;
        }
        

        /// <summary>
        /// Changes the logical current node without moving the party token. It sets ReachPending
        /// and records the node id as the last visited node. ForcePartyToNode is the separate call
        /// that places the token.
        /// </summary>
        public void CustomTravelNewNode(MapNodeDataComponent node)
        {
            MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.currentNode = node;
            MetagameManager.instance.MapManager.ReachPending = true;
            MetagameManager.instance.MapManager.LastNodeVisited = node.nodeId;
        }
        

        /// <summary>
        /// Resolves the id with Node, then travels there as CustomTravelNewNode does.
        /// </summary>
        public void CustomTravelNewNodeById(string nodeId)
        {
            var node = Node(nodeId);
            CustomTravelNewNode(node);
        }
        
        
        /// <summary>
        /// Places the party token on the node, leaving the current node and visit records
        /// unchanged.
        /// </summary>
        public void ForcePartyToNode(MapNodeDataComponent node)
        {
            MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.partyToken.SetToNode(node);
        }
        

        /// <summary>
        /// Level of the loaded adventure config, the same number GoToNextAdventureI adds one to.
        /// </summary>
        public int AdventureIndex()
        {
            return MetagameManager.instance.GameManager.LoadedAdventureConfig.level;
        }

        /// <summary>
        /// Adds increment to the achievement's progress.
        /// </summary>
        [InstantCinematic]
        public void AchievementIncrementI(string id, int increment)
        {
            MetagameManager.instance.Player.AchievementManager.IncrementProgress(id, increment);
        }
        
        /// <summary>
        /// IncrementProgress takes index before increment, the reverse of this method's parameter
        /// order.
        /// </summary>
        [InstantCinematic]
        public void AchievementIncrementI(string id, int increment, int index)
        {
            MetagameManager.instance.Player.AchievementManager.IncrementProgress(id, index, increment);
        }
        
        /// <summary>
        /// Adds increment to the guild's adventure summary entry for id.
        /// </summary>
        [InstantCinematic]
        public void AdventureSummaryIncrementI(string id, int increment)
        {
            MetagameManager.instance.GuildManager.AdventureSummaryIncrement(id, increment);
        }

        /// <summary>
        /// Resets the achievement's progress.
        /// </summary>
        [InstantCinematic]
        public void AchievementClearI(string id)
        {
            MetagameManager.instance.Player.AchievementManager.ClearProgress(id);
        }

        /// <summary>
        /// True when the current run is the tutorial run.
        /// </summary>
        [InstantCinematic]
        public bool PlayingTutorialI()
        {
            return MetagameManager.instance.Player.AdventureManager.IsCurrentRunTutorial();
        }
        
        /// <summary>
        /// Compares LastNodeVisited with the id "boss". IsNodeStartI does the same with "start".
        /// </summary>
        [InstantCinematic]
        public bool IsNodeBossI()
        {
            return MetagameManager.instance.MapManager.LastNodeVisited == "boss";
        }

        public bool IsNodeStartI()
        {
            return MetagameManager.instance.MapManager.LastNodeVisited == "start";
        }

        /// <summary>
        /// True when any hero's deaths_in_fights stat is above zero. Returns false for an empty
        /// party.
        /// </summary>
        public bool AnyHeroDiedInLastCombat()
        {
            return MetagameManager.instance.HeroManager.GetAllHeroes()
                .Any(hero => hero.stats.GetStatValue("deaths_in_fights") > 0);
        }

        /// <summary>
        /// Reads a named parameter of an achievement definition, falling back to defaultValue.
        /// </summary>
        public int AchievementParameter(string idAchievement, string idParameter, int defaultValue)
        {
            var achDef = MetagameManager.instance.Player.AchievementManager.GetDefinition(idAchievement);
            return achDef.GetParameter(idParameter, defaultValue);
        }

        public bool IsDifficultyEasy()
        {
            return MetagameManager.instance.GuildManager.Difficulty == AdventureDifficulty.Easy;
        }

        /// <summary>
        /// Numeric form of IsDifficultyEasy: 1 for easy, 0 otherwise.
        /// </summary>
        public int IsDifficultyEasyF()
        {
            return IsDifficultyEasy() ? 1 : 0;
        }


        /// <summary>
        /// Clears the inventory, then calls AddItem once per listed id in order, including repeats.
        /// Finally it refreshes the panel so it shows the new contents.
        /// </summary>
        public void OverrideInventory(List<string> items)
        {
            var inventory = MetagameManager.instance.InventoryManager;
            inventory.Inventory.Clear();
            foreach (var itemId in items)
            {
                inventory.AddItem(itemId);
            }
            // A new config object is created on every call and passed in the refresh request.
            var request = ScriptableObject.CreateInstance<UIInventoryRefreshRequestConfig>();
            MonoSingleton<UIInventoryPanel>.Instance.Refresh(new UIInventoryRefreshRequest { config = request });
        }


        /// <summary>
        /// Opens the demo dialog under the UIDemoDialog object, including an inactive child, and
        /// disables map dragging when a camera exists.
        /// </summary>
        public CinematicItem ShowDemoDialog()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                GameObject.Find("UIDemoDialog").GetComponentInChildren<UIDemoDialog>(true).ShowDemoDialog();
                var mapCamera = FindObjectOfType<NewMapCamera>();
                if (mapCamera != null)
                {
                    mapCamera.draggingAllowed = false;
                }
            });
        }
        
        
        /// <summary>
        /// Queued form of AddFxToPositionI. The name and position are read when the item runs, and
        /// the step ends at once.
        /// </summary>
        public CinematicItem AddFxToPosition(Func<string> fxNameProvider, Func<Vector3> positionProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var fxName = fxNameProvider();
                var position = positionProvider();
                AddFxToPositionI(fxName, position);
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Queued form of ShowCommentI. All four values are read when the item runs, and the step
        /// ends without waiting for the comment's display time.
        /// </summary>
        public CinematicItem ShowComment(Func<String> commentStringProvider, Func<Color> colorProvider, Func<Color> outLineColorProvider, Func<float> timeProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var commentString = commentStringProvider();
                var color = colorProvider();
                var outLineColor = outLineColorProvider();
                var time = timeProvider();
                ShowCommentI(commentString, color, outLineColor, time);
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Queued form of AddLootI. The amount is read when the item runs.
        /// </summary>
        public CinematicItem AddLoot(Func<int> lootNumProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var lootNum = lootNumProvider();
                AddLootI(lootNum);
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Queued form of AddFameI. The amount is read when the item runs.
        /// </summary>
        public CinematicItem AddFame(Func<int> fameNumProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var fameNum = fameNumProvider();
                AddFameI(fameNum);
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Queued form of AddGemsI. The amount is read when the item runs.
        /// </summary>
        public CinematicItem AddGems(Func<int> gemNumProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var gemNum = gemNumProvider();
                AddGemsI(gemNum);
                item.isDone = true;
            });
        }

        
        /// <summary>
        /// Queued form of AddHeroI. The archetype and name are read when the item runs.
        /// </summary>
        public CinematicItem AddHero(Func<string> archetypeProvider, Func<string> nameProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var archetype = archetypeProvider();
                var name = nameProvider();
                AddHeroI(archetype, name);
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Queued form of InstantiateAndExecuteResultI. The provider and parameters are read when
        /// the item runs.
        /// </summary>
        public CinematicItem InstantiateAndExecuteResult(Func<ResultProvider> providerProvider, Func<Dictionary<string, object>> paramProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var provider = providerProvider();
                var param = paramProvider();
                InstantiateAndExecuteResultI(provider, param);
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// The step ends at once, even though the fade, save clearing and scene change happen later
        /// from the fade callback.
        /// </summary>
        public CinematicItem TriggerDefeatHandler()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                TriggerDefeatHandlerI();
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Queued form of HideHeroBarAndInventoryI, which completes immediately.
        /// </summary>
        public CinematicItem HideHeroBarAndInventory()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                HideHeroBarAndInventoryI();
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// GoToNextAdventureI saves and starts the scene load before isDone is set.
        /// </summary>
        public CinematicItem GoToNextAdventure()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                GoToNextAdventureI();
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Queued form of the two-argument AchievementIncrementI. The id and increment are read
        /// when the item runs.
        /// </summary>
        public CinematicItem AchievementIncrement(Func<string> idProvider, Func<int> incrementProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var id = idProvider();
                var increment = incrementProvider();
                AchievementIncrementI(id, increment);
                item.isDone = true;
            });
        }
        
        
        /// <summary>
        /// Queued form of the indexed overload. All three values are read when the item runs.
        /// </summary>
        public CinematicItem AchievementIncrement(Func<string> idProvider, Func<int> incrementProvider, Func<int> indexProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var id = idProvider();
                var increment = incrementProvider();
                var index = indexProvider();
                AchievementIncrementI(id, increment, index);
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Queued form of AdventureSummaryIncrementI. The id and increment are read when the item
        /// runs.
        /// </summary>
        public CinematicItem AdventureSummaryIncrement(Func<string> idProvider, Func<int> incrementProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var id = idProvider();
                var increment = incrementProvider();
                AdventureSummaryIncrementI(id, increment);
                item.isDone = true;
            });
        }
        

        /// <summary>
        /// Queued form of AchievementClearI. The id is read when the item runs.
        /// </summary>
        public CinematicItem AchievementClear(Func<string> idProvider)
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                var id = idProvider();
                AchievementClearI(id);
                item.isDone = true;
            });
        }

        /// <summary>
        /// Runs the tutorial check when the item runs and ends the step at once.
        /// </summary>
        public CinematicItem PlayingTutorial()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                PlayingTutorialI();
                item.isDone = true;
            });
        }
        
        /// <summary>
        /// Runs the boss-node check when the item runs and ends the step at once.
        /// </summary>
        public CinematicItem IsNodeBoss()
        {
            return new CinematicItemWithDelegate((manager, item) =>
            {
                IsNodeBossI();
                item.isDone = true;
            });
        }
    }
}
