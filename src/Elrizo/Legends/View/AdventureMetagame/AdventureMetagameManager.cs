/*
 * Builds and runs an adventure hub scene. On Start it instantiates an encounter template and sorts
 * its spawn entries into three slot lists: team, recruits and NPCs. It then restores or generates
 * the saved store and recruit data, fills the HUD and places tappable simple exoskeleton visuals
 * on the map. LeanTouch taps are raycast in 2D and forwarded to a ClickInteractiveComponent, whose
 * handler plays a punch-scale tween and then runs the slot's action: selecting a hero portrait, or
 * opening the recruit window, the store or the next-adventure dialog. Store and recruit state
 * lives as strings on the game manager and is cleared when moving on to the next adventure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Loot;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Game.Adventure;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Map.Screens.Store;
using Elrizo.Legends.View.Map.Screens.TeamManage;
using Elrizo.Legends.View.Utils;
using Lean.Touch;
using SpaceRush;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Camera = UnityEngine.Camera;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Screens.Transition;

namespace Elrizo.Legends.View.AdventureMetagame
{
    /// <summary>
    /// Scene singleton whose public fields are set in the inspector; Start overwrites theCamera
    /// with the first NewMapCamera found in the scene, after Awake has already used the inspector
    /// value.
    /// </summary>
    public class AdventureMetagameManager : MonoSingleton<AdventureMetagameManager>
    {
        public UIChooseAPerk uiChooseAPerk;

        public NewMapCamera theCamera;

        public MapHeroBarComponent heroBar;
        public TeamManageHeroBarComponent heroBarTeamManage;

        public UIInventoryPanel inventoryBar;

        public FadeScreen fadeScreenPrefab;

        public GameObject heroManageUI;
        public UISimpleModalDialog simpleModalDialogUI;

        public GameObject simpleExoSkeletonEntityPrefab;

        /// <summary>
        /// Store stock for the current adventure, either deserialized from the saved definition
        /// string or freshly generated; ShowStore hands it to the store panel through a generator.
        /// </summary>
        private StoreContent storeContent;
        /// <summary>
        /// Item ids of the recruitable heroes, kept in step with the pipe-joined RecruitDef string
        /// saved on the game manager.
        /// </summary>
        private List<String> recruitIds;
        /// <summary>
        /// Hero instances built from recruitIds in InitData; AddRecruitsToMap pairs entry i with
        /// recruitsSlots[i], so its count must not exceed the number of recruit slots.
        /// </summary>
        private List<Hero> recruits;

        // Slot info
        private List<UnitSlot> teamSlots = new List<UnitSlot>();
        /// <summary>
        /// Filled from spawn entries whose role is "recruit", in encounter order.
        /// </summary>
        private List<UnitSlot> recruitsSlots = new List<UnitSlot>();
        /// <summary>
        /// Filled from enemy spawn entries whose cinematicIds config contains "npc"; each slot
        /// takes its role from that entry's own role config, and that role decides the tap action.
        /// </summary>
        private List<UnitSlot> npcSlots = new List<UnitSlot>();

        // Quest config
        public string questId;


        // Encounter Configuration
        public EncounterTemplate prefabEncounterTemplate;
        /// <summary>
        /// Created by LoadEncounter; Start passes its selected background to the camera.
        /// </summary>
        private EncounterTemplate encounterInstance;
        public Transform encounterParent;

        public Transform extraContentParent;
        
        /// <summary>
        /// Layer mask over the AdventureInteractive and Unit layers, built at the end of Start.
        /// </summary>
        private int touchMask;
        /// <summary>
        /// Found at Start and used by the team tap action to open the bar and select the matching
        /// portrait; it is a separate reference from the inspector-assigned heroBar.
        /// </summary>
        private MapHeroBarComponent mapHeroBar;


        /// <summary>
        /// One spawn position from the encounter, plus the visual placed there and the hero it
        /// currently shows; visual and hero are reset and reassigned whenever the map is rebuilt.
        /// </summary>
        public class UnitSlot
        {
            public Vector3 position;
            public SpawnUnitData spawnData;
            public string role;

            public SimpleExoSkeletonController visual;
            public Hero hero;
        }


        /// <summary>
        /// Raycasts the current mouse position against every EventSystem raycaster; any hit at all
        /// counts as over UI, so taps under a panel never reach the map.
        /// </summary>
        private bool IsPointerOverUIObject()
        {
            //check mouse
            var eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            return results.Count > 0;
        }


        /// <summary>
        /// Makes the camera order transparent sprites along world Z instead of its default mode;
        /// LoadEncounter later pushes the background to Z 10 within this ordering.
        /// </summary>
        private void Awake()
        {
            var visualCamera = theCamera.GetComponent<Camera>();

            Debug.LogFormat("AWAKE: SortMode: {0} - SortAxis:{1}", visualCamera.transparencySortMode, visualCamera.transparencySortAxis);
            visualCamera.transparencySortMode = TransparencySortMode.CustomAxis;
            visualCamera.transparencySortAxis = new Vector3(0f, 0f, 1f);

            // Runs in Awake, so the spritesheet list is set before any Start in the scene.
            SetupSpritesheets();
        }

        public void SetupSpritesheets()
        {
            // With packed assets, the loader's list is cleared so it holds only the sheet named
            // after this quest's map definition id; otherwise the loader is left as configured.
            if(MetaGameScene.usingPackedAssets)
            {
                var definition = MetagameManager.instance.MapManager.GetMapQuestDefinition(questId);
                var spritesheetLoader = FindObjectOfType<SpriteSheetLoader>();
                spritesheetLoader.spritesheetNames.Clear();
                spritesheetLoader.spritesheetNames.Add(definition.id);
                Debug.LogFormat("Spritesheet: Adding spritesheet {0} to be loaded", definition.id);
            }

        }

        /// <summary>
        /// A FadeScreen is created from the prefab only when no singleton instance exists yet, so
        /// repeated calls reuse the same screen.
        /// </summary>
        private void FadeIn()
        {
            if (MonoSingleton<FadeScreen>.Instance == null)
            {
                Instantiate(fadeScreenPrefab);
            }

            FadeScreen.Instance.ShowFadeIn(true);
        }

        void Start()
        {
            theCamera = FindObjectOfType<NewMapCamera>();
            FXManager.Instance.Preload();

            mapHeroBar = FindObjectOfType<MapHeroBarComponent>();

            // The encounter has to load before camera setup because the camera is given the
            // selected background's transform as its map image.
            LoadEncounter();
            theCamera.mapImageTransform = encounterInstance.selectedEncounterBkg.transform;
            theCamera.Init();
            theCamera.transform.position = Vector3.zero;

            // Order matters here: InitData builds the recruits list that AddHeroesToMap reads
            // through AddRecruitsToMap, and both AddNPC and AddHeroesToMap rely on the slots
            // filled by LoadEncounter.
            InitData();
            InitializeHud();
            AddCheats();

            AddNPC();

            AddHeroesToMap();

            touchMask = LayerMask.GetMask(new string[] { "AdventureInteractive", "Unit" });

            FadeIn();
        }

        /// <summary>
        /// Instantiates the encounter and turns its spawn entries into slot lists; nothing here
        /// clears the lists first, so each call appends more slots.
        /// </summary>
        public void LoadEncounter()
        {
            encounterInstance = EncounterUtils.Instantiate(prefabEncounterTemplate, encounterParent);

            // Places the background at Z 10, which the Z custom sort axis set in Awake uses to
            // order it against entities.
            encounterInstance.selectedEncounterBkg.transform.position =
                encounterInstance.selectedEncounterBkg.transform.position.WithZ(10f);

            // TEAM

            var theHero = encounterInstance.selectedEncounterDef.encounterData.spawnDataHeroes.FirstOrDefault(
                data => data.config.GetConfig("role") == "legend");
            // The team is the first "legend" entry followed by every "minion" entry, so
            // teamSlots[0] is the legend's position; AddHeroesToMap gives the overhead icon only
            // to index 0.
            var theMinions = encounterInstance.selectedEncounterDef.encounterData.spawnDataHeroes.Where(
                data => data.config.GetConfig("role") == "minion");

            List<SpawnUnitData> team = new List<SpawnUnitData>();
            team.Add(theHero);
            team.AddRange(theMinions);

            // Every team slot is labeled "hero", whether it came from a legend or a minion entry.
            foreach (var it in team)
            {
                teamSlots.Add(new UnitSlot()
                {
                    position = it.spawnPos,
                    spawnData = it,
                    role = "hero"
                });
            }

            // RECRUITS
            var recruits = encounterInstance.selectedEncounterDef.encounterData.spawnDataHeroes.Where(data =>
                data.config.GetConfig("role") == "recruit");
            foreach (var it in recruits)
            {
                recruitsSlots.Add(new UnitSlot()
                {
                    position = it.spawnPos,
                    spawnData = it,
                    role = "recruit"
                });
            }

            // GetConfig is checked for null before Contains, so entries without cinematicIds are
            // skipped rather than failing.
            var npcs = encounterInstance.selectedEncounterDef.encounterData.spawnDataEnemies.Where(data =>
                data.config.GetConfig("cinematicIds") != null && data.config.GetConfig("cinematicIds").Contains("npc"));

            foreach (var it in npcs)
            {
                npcSlots.Add(new UnitSlot()
                {
                    position = it.spawnPos,
                    spawnData = it,
                    role = it.config.GetConfig("role")
                });
            }
        }

        /// <summary>
        /// Rebuilds the team visuals from scratch: it destroys the old visuals, clears each slot's
        /// hero, places hero i in teamSlots[i] in hero-manager order, then rebuilds the recruits
        /// too. It runs at Start and again after each recruit confirmation.
        /// </summary>
        private void AddHeroesToMap()
        {
            foreach (var it in teamSlots)
            {
                if (it.visual != null)
                {
                    Destroy(it.visual.gameObject);
                }

                it.hero = null;
            }

            // Precondition: the number of heroes may not exceed teamSlots.Count, since each slot
            // is read by index.
            for (var i = 0; i < MetagameManager.instance.HeroManager.GetAllHeroes().Count; i++)
            {
                var hero = MetagameManager.instance.HeroManager.GetAllHeroes()[i];
                var slot = teamSlots[i];

                // The lambda captures this iteration's hero; a tap opens the hero bar and selects
                // the portrait whose Hero matches, and First throws if no portrait matches.
                Action action = () =>
                {

                    mapHeroBar.OpenWindow(false);
                    mapHeroBar.GetComponentsInChildren<MapHeroBarPortraitComponent>().First(component => component.Hero == hero).OnSelectedPortrait();

                };

                InstantiateSimpleUnit(slot, hero.exoSkeletonDataAsset, i == 0, action);
                slot.hero = hero;
            }

            AddRecruitsToMap();
        }

        public void OnEnable()
        {
            LeanTouch.OnFingerTap += OnFingerTap;
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerTap -= OnFingerTap;
        }

        private void OnFingerTap(LeanFinger obj)
        {
            if (IsPointerOverUIObject())
            {
                return;
            }

            RaycastHit2D[] raycastHit2Ds = Physics2D.RaycastAll(obj.GetRay().origin,
                obj.GetRay().direction, float.PositiveInfinity);

            foreach (var it in raycastHit2Ds)
            {
                if (it.collider != null)
                {
                    var interactive = it.collider.GetComponent<ClickInteractiveComponent>();
                    if (interactive != null)
                    {
                        interactive.Click();
                        break;
                    }
                }
            }
        }
        

        /// <summary>
        /// Same rebuild pattern as the team: every recruit slot is cleared, then recruit i fills
        /// recruitsSlots[i], and slots past the recruit count stay empty.
        /// </summary>
        private void AddRecruitsToMap()
        {
            foreach (var it in recruitsSlots)
            {
                if (it.visual != null)
                {
                    Destroy(it.visual.gameObject);
                }

                it.hero = null;
            }

            for (var i = 0; i < recruits.Count; i++)
            {
                var hero = recruits[i];
                var slot = recruitsSlots[i];

                var exoDataAsset = hero.exoSkeletonDataAsset;

                Action action = () =>
                {
                    ShowRecruit();
                };

                // Recruits never get the overhead icon, and tapping any of them opens the recruit
                // window.
                InstantiateSimpleUnit(slot, exoDataAsset, false, action);
                slot.hero = hero;
            }
        }

        /// <summary>
        /// Spawns a visual under extraContentParent at the slot's local position in its Stand
        /// animation and mirrors it when the spawn data is flipped. It becomes tappable through a
        /// ClickInteractiveComponent and a BoxCollider2D that the 2D raycast in OnFingerTap can
        /// hit.
        /// </summary>
        private void InstantiateSimpleUnit(UnitSlot slot, ExoSkeletonDataAsset exoskeletonDataAsset, bool showIcon, Action action)
        {
            var simpleExoController = Instantiate(simpleExoSkeletonEntityPrefab, extraContentParent.transform)
                .GetComponent<SimpleExoSkeletonController>();

            simpleExoController.transform.localPosition = slot.position;
            simpleExoController.Init(exoskeletonDataAsset, "Stand");

            if (slot.spawnData.flipped)
            {
                simpleExoController.Flip();
            }

            slot.visual = simpleExoController;

            ClickInteractiveComponent clickInteractive = simpleExoController.gameObject.AddComponent<ClickInteractiveComponent>();
            clickInteractive.SetClickHandler(() =>
            {
                // The punch (0, 0.13, 0) gives a 0.2 second vertical squash with 10 vibrations and
                // elasticity 1; the action runs only in OnComplete, so a tween killed early never
                // fires it.
                simpleExoController.transform.DOPunchScale(new Vector3(0, 0.13f, 0), 0.2f, 10, 1).OnComplete(action.Invoke);
            });

            var boxColl = simpleExoController.gameObject.AddComponent<BoxCollider2D>();
            // Size 0.5 by 1.3 with offset (-0.06, 0.6) gives a local box from about x -0.31 to
            // 0.19 and y -0.05 to 1.25.
            boxColl.size = new Vector2(0.5f, 1.3f);
            boxColl.offset = new Vector2(-0.06f, 0.6f);

            if (showIcon)
            {
                AddIconToEntity(simpleExoController);

            }
        }

        /// <summary>
        /// Builds NPC visuals from the unit kind's prefab: the unitId config maps to a definition,
        /// its kind finds a view prefab, and the exoskeleton asset comes from that prefab's first
        /// ExoSkeletonData child. NPCs are added only here and never rebuilt.
        /// </summary>
        private void AddNPC()
        {
            for (var i = 0; i < npcSlots.Count; i++)
            {
                var slot = npcSlots[i];

                var unitId = slot.spawnData.config.GetConfig("unitId");
                var unitDef = UnityDefinitionsParser.instance.GetDefinition(unitId);
                var exoPrefab = UnitViewManager.FindPrefab(unitDef.kind).GetComponentInChildren<ExoSkeletonData>().asset;


                // The role picks the action: "recruiter" opens recruits, "store" opens the store
                // and "guide" asks to move on; any other role plays only the punch animation.
                Action action = () =>
                {
                    if (slot.role == "recruiter")
                    {
                        ShowRecruit();
                    }
                    else if (slot.role == "store")
                    {
                        ShowStore();
                    }
                    else if (slot.role == "guide")
                    {
                        GoToNextAdventure();
                    }
                };

                InstantiateSimpleUnit(slot, exoPrefab, true, action);

            }
        }

        /// <summary>
        /// Restores the saved store and recruit state, generates whichever part is missing and
        /// saves once, only if something was generated. Example: a StoreContentDef is present and
        /// RecruitDef is empty, so the store is deserialized, recruits are generated, modified
        /// becomes true and Save runs once.
        /// </summary>
        private void InitData()
        {
            var modified = false;

            var gameManager = MetagameManager.instance.GameManager;

            if (!string.IsNullOrEmpty(gameManager.StoreContentDef))
            {
                // Item ids are resolved through the inventory definitions, and each definition's
                // baseCost is passed in as the pricing function.
                storeContent = StoreContent.Deserialize(gameManager.StoreContentDef,
                    MetagameManager.instance.InventoryManager.GetItemDefinition,
                    definition => definition.baseCost); 
            }
            else
            {
                GenerateStoreContent();
                modified = true;
            }

            if (!string.IsNullOrEmpty(gameManager.RecruitDef))
            {
                // RecruitDef is a pipe-joined id list, so "a|b|c" yields three ids; an empty
                // string goes to generation like null does.
                recruitIds = gameManager.RecruitDef.Split('|').ToList();
            }
            else
            {
                GenerateRecruits();
                modified = true;
            }

            // Each id becomes a new Hero through CreateHero, in stored order, so recruit order
            // follows the saved string.
            recruits = recruitIds.Select(MetagameManager.instance.HeroManager.CreateHero).ToList();

            if (modified)
            {
                MetagameManager.instance.SaveGameManager.Save();
            }
        }

        /// <summary>
        /// Rolls the loot table named "adventure-recruit-" plus the current adventure id, keeps
        /// only the item ids and saves them pipe-joined so InitData restores the same recruits next
        /// time. It does not rebuild the recruits Hero list.
        /// </summary>
        private void GenerateRecruits()
        {
            var items = MetagameManager.instance.InventoryManager.GetLootTable("adventure-recruit-" + MetagameManager.instance.GameManager.CurrentAdventure).Get().GetItems();
            var listRecruits = items.Select(item => item.itemId).ToList();


            recruitIds = listRecruits;

            MetagameManager.instance.GameManager.RecruitDef = recruitIds.ToStringArray("|");
        }

        /// <summary>
        /// Rolls the store loot table for the current adventure; each rolled item becomes a store
        /// entry priced at its definition's baseCost with the rolled quantity.
        /// </summary>
        private void GenerateStoreContent()
        {


            var lootTable =
                MetagameManager.instance.InventoryManager.GetLootTable("adventure-store-" + MetagameManager.instance.GameManager.CurrentAdventure);

            var storeContent = new StoreContent
            {
                content = new List<StoreContent.StoreItem>()
            };
            
            foreach (var lootItem in lootTable.Get().GetItems())
            {
                var itemId = lootItem.itemId;
                var quantity = lootItem.quantity;

                var definition = MetagameManager.instance.InventoryManager.GetItemDefinition(itemId);
                var price = definition.baseCost;

                var storeItem = new StoreContent.StoreItem()
                {
                    item = definition,
                    price = price,
                    quantity = quantity
                };

                storeContent.content.Add(storeItem);
            }

            MetagameManager.instance.GameManager.StoreContentDef = storeContent.Serialize();
            // The local storeContent hides the field, so this assignment is what makes the new
            // stock visible to ShowStore.
            this.storeContent = storeContent;
        }

        /// <summary>
        /// Fills both hero bars with the same hero list and initializes the inventory, store and
        /// team panels; the team panel's main view stays hidden until ShowRecruit opens it.
        /// </summary>
        private void InitializeHud()
        {
            var heroes = MetagameManager.instance.HeroManager.GetAllHeroes();

            heroBar.PopulateHeroBar(heroes);
            heroBarTeamManage.PopulateHeroBar(heroes);

            FindObjectOfType<UIInventoryPanel>().Initialize();

            // GameObject.Find returns only active objects, so these panels must be active when the
            // HUD is initialized.
            var storeManage = GameObject.Find("StoreManagePanel").GetComponent<UIStorePanel>();
            if (storeManage != null)
            {
                storeManage.Initialize();
            }

            var teamManage = GameObject.Find("TeamManagePanelNew").GetComponent<UITeamManage>();
            if (teamManage != null)
            {
                teamManage.Initialize();
                teamManage.mainPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Debug buttons are added only when a debug panel exists.
        /// </summary>
        private void AddCheats()
        {
            var debugPanel = DebugPanelController.GetDebugPanel();
            if (debugPanel == null)
            {
                return;
            }

            debugPanel.defaultTab.genericPanel.AddButton("STORE", (button) =>
            {
                // STORE rerolls the recruit ids and store stock and saves them, but the recruits
                // list and map visuals keep their current heroes.
                GenerateRecruits();
                GenerateStoreContent();
                MetagameManager.instance.SaveGameManager.Save();
            }, null);

            debugPanel.defaultTab.genericPanel.AddButton("SORT", (button) =>
            {
                ChangeToSortingGroup();
            }, null);

            // ZSORT logs the camera's current sort settings, then reapplies the Z-axis sort that
            // Awake set.
            debugPanel.defaultTab.genericPanel.AddButton("ZSORT", (button) =>
            {
                var visualCamera = theCamera.GetComponent<Camera>();
                Debug.LogFormat("SortMode: {0} - SortAxis:{1}", visualCamera.transparencySortMode, visualCamera.transparencySortAxis);
                visualCamera.transparencySortMode = TransparencySortMode.CustomAxis;
                visualCamera.transparencySortAxis = new Vector3(0f, 0f, 1f);
            }, null);

        }

        /// <summary>
        /// Truncates the given list to the number of recruit slots so that every recruit has a slot
        /// to index; for example 5 heroes and 3 slots keeps the first 3. Visuals are not refreshed
        /// here.
        /// </summary>
        public void CheatReplaceRecruits(List<Hero> heroes)
        {
            var length = recruitsSlots.Count;
            recruits = heroes.Take(length).ToList();
        }

        /// <summary>
        /// Switches sorting to the world Y axis and converts every LayerBehaviour in the scene into
        /// a SortingGroup.
        /// </summary>
        private void ChangeToSortingGroup()
        {
            theCamera.GetComponent<Camera>().transparencySortMode = TransparencySortMode.CustomAxis;
            theCamera.GetComponent<Camera>().transparencySortAxis = new Vector3(0f, 1f, 0f);

            var components = FindObjectsOfType<LayerBehaviour>();
            foreach (var it in components)
            {
                MigrateToSortingGroup(it);
            }
        }

        /// <summary>
        /// Maps the layer enum to a sorting layer name, using MapEntities for any other value. The
        /// behaviour is disabled at once but destroyed only at the end of the frame, and local Z is
        /// zeroed because Y now decides the order.
        /// </summary>
        private void MigrateToSortingGroup(LayerBehaviour layerBehaviour)
        {
            layerBehaviour.enabled = false;
            var sortingGroup = layerBehaviour.gameObject.AddComponent<SortingGroup>();
            switch (layerBehaviour.LayerName)
            {
                case Layer.LayerName.Background:
                    sortingGroup.sortingLayerName = "MapBackground";
                    break;

                case Layer.LayerName.Entities:
                    sortingGroup.sortingLayerName = "MapEntities";
                    break;

                case Layer.LayerName.Decals:
                    sortingGroup.sortingLayerName = "MapDecals";
                    break;

                default:
                    sortingGroup.sortingLayerName = "MapEntities";
                    break;
            }

            Destroy(layerBehaviour);

            layerBehaviour.transform.localPosition =
                layerBehaviour.transform.localPosition.WithZ(0f);
        }

        /// <summary>
        /// Returns early while the world input blocker is active. It snapshots the team and
        /// recruits before opening the team window; the callback applies the result, rebuilds the
        /// map and plays a revive effect on each slot whose hero changed.
        /// </summary>
        public void ShowRecruit()
        {
            if (UIManager.Instance.canvasWorldInputBlock.activeSelf)
            {
                return;
            }
            var teamManageView = GameObject.Find("TeamManagePanelNew").GetComponentInChildren<UITeamManage>(true);

            var oldHeroes = MetagameManager.instance.HeroManager.GetAllHeroes().ToList();
            var oldRecruits = recruits.ToList();

            teamManageView.SetupUITeamManage("The Prancing Yo", recruits, (principal, final) =>
            {
                MetagameManager.instance.HeroManager.AfterRecruit(principal, final);

                var heroes = MetagameManager.instance.HeroManager.GetAllHeroes();
                heroBar.PopulateHeroBar(heroes);
                AddHeroesToMap();

                List<Hero> heroesAlteradosList = new List<Hero>();

                // Compares the team by index, so a swap or replacement at index k collects both
                // heroes; for example team [A,B] becoming [A,C] adds B and C. The new team must be
                // at least as long as the old one.
                for (int k = 0; k < oldHeroes.Count; k++)
                {
                    var oldHero = oldHeroes[k];
                    var newHero = heroes[k];

                    if (oldHero != newHero)
                    {
                        heroesAlteradosList.Add(oldHero);
                        heroesAlteradosList.Add(newHero);
                    }
                }

                // Recruits are compared the same way, but indexes past the end of the new list are
                // skipped.
                for (int k = 0; k < oldRecruits.Count; k++)
                {
                    var oldHero = oldRecruits[k];
                    if (recruits.Count > k)
                    {
                        var newHero = recruits[k];

                        if (oldHero != newHero)
                        {
                            heroesAlteradosList.Add(oldHero);
                            heroesAlteradosList.Add(newHero);
                        }
                    }


                }

                // Runs after AddHeroesToMap, so each slot's hero and visual are already the new
                // ones; a slot gets the effect when its current hero is in the collected list.
                foreach (var unitSlot in teamSlots.Concat(recruitsSlots))
                {
                    if (heroesAlteradosList.Contains(unitSlot.hero))
                    {
                        FXManager.Instance.AddFXMegaToAttachPointContainer("GenericReviveFXMega", unitSlot.visual.attachPoints);
                    }
                }
            });

            teamManageView.OpenWindow(false);
        }

        /// <summary>
        /// Blocked while the world input blocker is active. The generator captures this and returns
        /// the current field each time it is called.
        /// </summary>
        public void ShowStore()
        {
            if (UIManager.Instance.canvasWorldInputBlock.activeSelf)
            {
                return;
            }
            var storeManageView =
                GameObject.Find("StoreManagePanel").GetComponentInChildren<UIStorePanel>(true);

            storeManageView.SetupStorePanel(new PersistentStoreContentProvider()
            {
                generator = () => storeContent
            }, -1, () => { });
            storeManageView.OpenWindow(false);

        }

        /// <summary>
        /// Loads the icon prefab from the "scenario" asset bundle, parents it to the visual and
        /// places it 0.75 above the visual's origin.
        /// </summary>
        private void AddIconToEntity(SimpleExoSkeletonController exoController)
        {
            var icon = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "SimpleExoSkeletonEntityIcon").transform);

            icon.transform.SetParent(exoController.transform);

            icon.transform.localPosition = new Vector3(0f, 0.75f, 0f);
        }

        /// <summary>
        /// Blocked while the world input blocker is active. The inventory bar fades out while the
        /// dialog is open and fades back in on either answer.
        /// </summary>
        public void GoToNextAdventure()
        {
            if (UIManager.Instance.canvasWorldInputBlock.activeSelf)
            {
                return;
            }

            if (inventoryBar != null)
            {
                inventoryBar.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
            }

            simpleModalDialogUI.ShowSimpleModalDialog("Continue to the next adventure?", new[] { "Yes", "No" }, (buttonIndex) =>
            {
                if (inventoryBar != null)
                {
                    inventoryBar.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
                }

                // Index 0 is "Yes". Clearing both definitions makes InitData generate a fresh
                // store and fresh recruits in the next hub.
                if (buttonIndex == 0)
                {
                    MetagameManager.instance.GameManager.RecruitDef = null;
                    MetagameManager.instance.GameManager.StoreContentDef = null;


                    // Takes the number after the first hyphen of the current adventure id and
                    // picks a random config of that level; for example id "x-2" picks among
                    // configs with level 2. int.Parse throws if that segment is not numeric.
                    var nextAdventureLevel = int.Parse(MetagameManager.instance.GameManager.CurrentAdventure.Split('-')[1]);
                    var nextAdventureConfig = MetagameManager.instance.GameManager.LoadedAssignerConfig.adventures
                        .Where(adventureConfig => adventureConfig.level == nextAdventureLevel).Random();
                    MetagameManager.instance.GameManager.CurrentAdventure = nextAdventureConfig.id;

                    MetagameManager.instance.MapManager.ClearQuestStatuses();
                    // Quest statuses are cleared and the new adventure is saved before the fade
                    // starts.
                    MetagameManager.instance.SaveGameManager.Save();

                    FadeScreen.Instance.ShowFadeOut(true, true)
                    .OnComplete(() =>
                    {
                        // The scene change begins only when the fade-out tween completes.
                        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("map"));
                    });
                }
            }, new bool[2], -1);
        }

    }
}
