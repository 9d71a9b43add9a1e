/*
 * Builds cheat and inspection controls for the map scene into the shared debug panel, and lets the
 * map HUD be hidden and shown again. Start runs once and stops unless both a debug panel and a
 * valid map manager singleton exist. It then fills the default tab and the MAP, MAPDEV and POLISH
 * tabs with buttons and lazily built views, whose callbacks reach the metagame managers, the map
 * manager singleton and UI objects in the scene. ToggleUIShown, reached from the Hud button or
 * from Shift+H in Update, shares the two lists of hidden canvas groups; those lists also record
 * whether the HUD is currently hidden.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Elrizo.AssetBundles;
using Elrizo.Battlechest.Common.PathFinderUtil;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Map.Screens.Store;
using Elrizo.Legends.View.Map.Screens.TeamManage;
using Elrizo.Legends.View.Screens.Transition;
using UnityEngine;
using UnityEngine.UI;
using static Elrizo.Legends.View.Map.EmergentEventManager;
using Debug = UnityEngine.Debug;

/// <summary>
/// Lives on a map scene object and holds no map data of its own, only the HUD-hidden state below
/// and the controls that Start wires up.
/// </summary>
public class MapDebugPanel : MonoBehaviour
{
    /// <summary>
    /// Canvas groups this panel made non-interactable when hiding the HUD. Restoring touches only
    /// these, so groups that were already non-interactable stay that way. A non-empty list is also
    /// how the code tells that the HUD is hidden.
    /// </summary>
    private List<CanvasGroup> hideUICheatPanelsToReenableInteractable = new List<CanvasGroup>();
    /// <summary>
    /// Same idea for raycast blocking. It is kept in its own list because a group can block
    /// raycasts without being interactable, or the reverse.
    /// </summary>
    private List<CanvasGroup> hideUICheatPanelsToReenableBlockRaycast = new List<CanvasGroup>();
    private UIMapWindowsVisualController uiMapWindowsVisualController;

    private void Awake()
    {
        // Resolved once here. ToggleUIShown uses it without a null check, so the map windows
        // controller must already be in the scene at wake-up.
        uiMapWindowsVisualController = GameObject.FindObjectOfType<UIMapWindowsVisualController>();
    }
    private void Start()
    {

        var debugPanel = DebugPanelController.GetDebugPanel();
        // Without a debug panel there is nowhere to add controls, and most callbacks below go
        // through the map manager singleton, so nothing is wired in either case.
        if (debugPanel == null || !MonoSingleton<NewMapManagerComponent>.IsInstanceValid)
        {
            return;
        }

        {
            DebugPanelTab defaultTab = debugPanel.defaultTab;
            // The label is built once from the flag, and the click does not rewrite it. The click
            // flips focus-mode navigation, stores the new value in user settings and sets the live
            // flag.
            defaultTab.genericPanel.AddButton($"TOGGLE FOCUS MODE\n{AppleTVFocusModeUtils.useFocusModeNavigation}",
                button =>
                {
                    bool value = AppleTVFocusModeUtils.useFocusModeNavigation;
                    value = !value;
                    UserSettings.Set("useFocusModeNavigation", value);
                    AppleTVFocusModeUtils.useFocusModeNavigation = value;
                    Debug.Log($"CHANGED FOCUS MODE TO {value}");
                });
            // The label reads true while no canvas group is recorded as hidden, that is, while the
            // HUD is shown. The click hides the debug panel first, toggles the HUD, and then
            // rewrites the label from the new list state.
            defaultTab.genericPanel.AddButton($"Hud\n{hideUICheatPanelsToReenableInteractable.Count == 0}", button =>
            {
                debugPanel.Hide();
                ToggleUIShown();
                button.Text.text = $"Hud\n{hideUICheatPanelsToReenableInteractable.Count == 0}";
            });

            defaultTab.genericPanel.AddButton("HEAL PARTY", button =>
            {
                // Heals every hero by a flat 1000. Whether that fills a hero depends on DoHeal and
                // on the hero's maximum health.
                foreach (Hero hero in MetagameManager.instance.HeroManager.GetAllHeroes())
                {
                    hero.DoHeal(1000);
                }
            });
            defaultTab.genericPanel.AddButton("REFRESH PARTY", button =>
            {
                foreach (Hero hero in MetagameManager.instance.HeroManager.GetAllHeroes())
                {
                    // For each listed stat, a +100 override followed by a -100 override sums to
                    // zero, so the stat ends up wherever the two limited calls leave it.
                    string[] strings = {"armor_max", "baseDamage", "walkSpeed", "health_max"};
                    foreach (string s in strings)
                    {
                        hero.ApplyStatOverrideLimited(s, 100);
                        hero.ApplyStatOverrideLimited(s, -100);
                    }

                    // Removes at most one modifier per category, the one GetModifierInCategory
                    // returns, across every category the hero manager reports.
                    foreach (string modifierCategory in MetagameManager.instance.HeroManager.GetModifierCategories())
                    {
                        MapHeroModifierInstance modifierInstance = hero.GetModifierInCategory(modifierCategory);
                        if (modifierInstance != null)
                        {
                            hero.RemoveModifier(modifierInstance);
                        }
                    }

                    // Healing comes last, so it runs after the stat overrides and modifier removal
                    // for that hero.
                    hero.DoHeal(1000);
                }

                // The hero management view is refreshed only while its window is open, so the
                // reset shows without reopening it.
                var uiHeroManage = GameObject.FindObjectOfType<UIHeroManage>();
                if (uiHeroManage.IsWindowOpen())
                {
                    uiHeroManage.RefreshPanels();
                }
            });
            // Looked up once at Start. Passing true lets GetComponentInChildren find the team view
            // even while it is inactive. Both the Prepare PARTY callbacks and LoadTeamManageStore
            // use this reference.
            GameObject monoRef = GameObject.Find("TeamManagePanelNew");
            UITeamManage uiTeamManage = monoRef.GetComponentInChildren<UITeamManage>(true);
            // The second callback enables this button only while the team management window is
            // closed.
            defaultTab.genericPanel.AddButton("Prepare PARTY", button =>
            {
                int minLevel = 2;
                foreach (Hero hero in MetagameManager.instance.HeroManager.GetAllHeroes())
                {
                    // Levels each hero one step at a time until its rounded level stat reaches
                    // minLevel or the top level is hit. The second test stops the loop for a hero
                    // that cannot rise further. Example: a level-1 hero gets one SetLevelUP call,
                    // and a level-3 hero gets none.
                    while (Mathf.RoundToInt(hero.stats.GetStatValue("level")) < minLevel && !hero.CheckReachedTopLevel())
                    {
                        hero.SetLevelUP(null);
                    }
                }

                // Gives the guild two stars' worth of experience, XpPerStar times 2.
                MetagameManager.instance.GuildManager.GainXP(
                    MetagameManager.instance.GuildManager.XpPerStar * 2);


                var uiHeroManage = GameObject.FindObjectOfType<UIHeroManage>();
                if (uiHeroManage.IsWindowOpen())
                {
                    uiHeroManage.RefreshPanels();
                }


                // Recruits are offered only when the party has fewer than 4 heroes.
                if (MetagameManager.instance.HeroManager.GetAllHeroes().Count() < 4)
                {
                    IEnumerable<string> existigUniqueIds =
                        MetagameManager.instance.HeroManager.GetAllHeroes().Select(hero => hero.unitDefinition.uniqueId);

                    // Candidates are Minion-tagged definitions that are neither Placeholder nor
                    // LOCKED, whose level stat rounds to minLevel, and whose uniqueId no current
                    // hero has. A missing level reads as -1 and is dropped. Up to 4 candidates are
                    // taken in random order and turned into heroes.
                    List<Hero> newHeroes = UnityDefinitionsParser.instance.Definitions.Values.ToList()
                        .Where(definition =>
                        {
                            if (!definition.cinematicTags.Contains("Minion") ||
                                definition.cinematicTags.Contains("Placeholder") || definition.cinematicTags.Contains("LOCKED"))
                            {
                                return false;
                            }

                            if (Mathf.RoundToInt(definition.stats.GetValueOrDefault("level", -1)) != minLevel)
                            {
                                return false;
                            }

                            if (existigUniqueIds.Contains(definition.uniqueId))
                            {
                                return false;
                            }

                            return true;
                        }).Randomize().Take(4)
                        .Select(definition => MetagameManager.instance.HeroManager.CreateHero(definition.id)).ToList();


                    // The new heroes are not put in the party here. They are offered through the
                    // team management window, whose callback performs the recruit.
                    LoadTeamManageStore(uiTeamManage, newHeroes);
                }
            }, button => { button.SetEnabled(!uiTeamManage.IsWindowOpen()); });

            defaultTab.genericPanel.AddButton("BOSS", button =>
            {
                debugPanel.ToggleVisibility();
                CinematicMapHelper cinematicMapHelper = new CinematicMapHelper();
                // Uses the id of the quest definition held at run time by the node called boss, so
                // it follows whatever quest that node currently has.
                string bossQuestId = cinematicMapHelper.Node("boss").runtime.questDefinition.id;
                cinematicMapHelper.EnqueueEphemeralQuest(bossQuestId);
                cinematicMapHelper.ReenterNode();
            });
            // Built on first toggle. It holds a dropdown filled from the config entry
            // founders.coolFights, which is stored as a function and called here. Its GO button
            // queues the picked fight id as an ephemeral quest and reenters the node, the same
            // path the BOSS button takes.
            defaultTab.AddToggableCustomView("COOL FIGHTS", () =>
            {
                DebugPanelItemContainer container = DebugPanelHelper.Container();
                container.title.text = "COOL FIGHTS";
                DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
                container.AddItem(dropdown);
                List<string> coolFights = MetagameManager.instance.MapManager.Config
                    .GetConfig<Func<List<string>>>("founders.coolFights")();

                dropdown.dropdown.options = coolFights
                    .Select(s => s)
                    .ToList();
                dropdown.title.text = "Fight";
                DebugPanelDataItemButton buttonProvinceNextQuest = DebugPanelHelper.Button("GO");
                buttonProvinceNextQuest.title.text = "";
                container.AddItem(buttonProvinceNextQuest);

                buttonProvinceNextQuest.button.onClick.AddListener(() =>
                {
                    debugPanel.ToggleVisibility();
                    CinematicMapHelper cinematicMapHelper = new CinematicMapHelper();
                    // The dropdown value is an index into its options, so this picks the selected
                    // fight id string.
                    string fight = dropdown.dropdown.options[dropdown.dropdown.value];

                    cinematicMapHelper.EnqueueEphemeralQuest(fight);
                    cinematicMapHelper.ReenterNode();
                });
                return container.gameObject;
            });
        }
        {
            DebugPanelTab tab = debugPanel.AddTab("MAP", false);

            tab.genericPanel.AddButton("WIN MAP", button =>
            {
                debugPanel.ToggleVisibility();
                // WIN MAP and LOSE MAP both record a result and then load the scene registered as
                // victory; only the FightResult differs.
                MetagameManager.instance.MapManager.RegisterFightResult(FightResult.WIN);
                TransitionSceneComponent.TransitionToNextScene("scenes",
                    SceneDB.GetScene("victory"));
            });

            tab.genericPanel.AddButton("LOSE MAP", button =>
            {
                debugPanel.ToggleVisibility();
                MetagameManager.instance.MapManager.RegisterFightResult(FightResult.LOSE);
                TransitionSceneComponent.TransitionToNextScene("scenes",
                    SceneDB.GetScene("victory"));
            });

            tab.AddToggableCustomView("CHANGE ADVENTURE", () =>
            {
                DebugPanelItemContainer container = DebugPanelHelper.Container();
                container.title.text = "CHANGE ADVENTURE";

                tab.AddCustomView("CHANGEADVENTURE", container.gameObject);
                DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
                container.AddItem(dropdown);
                // Options are the ids of every adventure in the loaded assigner config.
                List<string> adventures = MetagameManager.instance.GameManager.LoadedAssignerConfig.adventures
                    .Select(adventureConfig => adventureConfig.id).ToList();

                dropdown.dropdown.options = adventures
                    .Select(s => s)
                    .ToList();
                dropdown.title.text = "AdventureId";
                DebugPanelDataItemButton button = DebugPanelHelper.Button("GO");
                button.title.text = "";
                container.AddItem(button);

                button.button.onClick.AddListener(() =>
                {
                    debugPanel.ToggleVisibility();
                    var adventureId = dropdown.dropdown.options[dropdown.dropdown.value];
                    // The adventure is switched and the old quest statuses cleared before saving.
                    // That way the saved state holds the new adventure with no statuses from the
                    // old one, and only then is the map scene reloaded.
                    MetagameManager.instance.GameManager.CurrentAdventure = adventureId;
                    MetagameManager.instance.MapManager.ClearQuestStatuses();
                    MetagameManager.instance.SaveGameManager.Save();
                    MonoSingleton<NewMapManagerComponent>.Instance.LoadMapSceneFromCinematic();
                });
                return container.gameObject;
            });


            tab.AddToggableCustomView("BUFFSTORE", () =>
            {
                DebugPanelItemContainer container = DebugPanelHelper.Container();

                DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
                container.AddItem(dropdown);
                // Loaded from the scenario asset bundle when the view is first built. The same
                // list supplies the dropdown keys and serves the later Find call.
                BuffStoreAssetList buffAssetList = AssetBundleManager.LoadAsset<BuffStoreAssetList>(
                    "scenario", "BuffStoreAssetList");
                dropdown.dropdown.options = buffAssetList.items
                    .Select(value => value.key)
                    .ToList();
                dropdown.title.text = "Buffs";
                DebugPanelDataItemButton buttonProvinceNextQuest = DebugPanelHelper.Button("Show");
                buttonProvinceNextQuest.title.text = "";
                container.AddItem(buttonProvinceNextQuest);

                buttonProvinceNextQuest.button.onClick.AddListener(() =>
                {
                    var buff = dropdown.dropdown.options[dropdown.dropdown.value];
                    // The adapter takes the buff entry found by the selected key, plus the party
                    // size. The panel is then set up with a close callback that does nothing.
                    BuffStoreModelAdapter modelAdapter =
                        new BuffStoreModelAdapter(buffAssetList.Find(buff, null), MetagameManager.instance.HeroManager.PartySize);
                    UIBuffStorePanel uiBuffStorePanel = GameObject.Find("BuffStoreManagePanel")
                        .GetComponentInChildren<UIBuffStorePanel>(true);


                    uiBuffStorePanel.SetupStorePanel(modelAdapter, () => { });
                    uiBuffStorePanel.OpenWindow();
                });
                return container.gameObject;
            });
            tab.genericPanel.AddButton("SUMMARY", button =>
            {
                // Morgue timings are logged in start-time order, one line per key with its start
                // time, duration and active flag. After that the defeat panel opens and the morgue
                // dump is saved.
                var debugText = MetagameManager.instance.MorgueManager.Times
                    .OrderBy(time => time.startTime)
                    .Select(time =>
                        $"{time.key} - startTime: {time.startTime} - time: {time.time} - active: {time.active}");
                Debug.Log($"SUMMARY\n" + string.Join("\n", debugText));

                UIDefeatPanel defeatPanel = GameObject.FindObjectOfType<UIDefeatPanel>();
                // Called with an empty first argument. The close callback only closes the panel
                // and logs.
                defeatPanel.SetupDefeatPanel("", () =>
                {
                    defeatPanel.CloseWindow();
                    Debug.Log("Closing Morgue");
                });
                defeatPanel.OpenWindow();
                MetagameManager.instance.MorgueManager.SaveMorgueDump();
            });


            DebugPanelTab tabMapDev = debugPanel.AddTab("MAPDEV", false);

            tabMapDev.AddToggableCustomView("DISTAANCE", () =>
            {
                DebugPanelItemContainer container = DebugPanelHelper.Container();

                DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
                container.AddItem(dropdown);
                // The option text runs from 1 to 12, but the dropdown value is the zero-based
                // index, so option n gives value n-1.
                dropdown.dropdown.options = new[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12}
                    .Select(i => i.ToString())
                    .ToList();
                dropdown.title.text = "Distance";
                var buttonDistance = DebugPanelHelper.Button("Show");
                buttonDistance.title.text = "";
                container.AddItem(buttonDistance);

                buttonDistance.button.onClick.AddListener(() =>
                {
                    // Removes cubes left by an earlier Show, found by name anywhere under the map
                    // manager, so markers don't pile up.
                    MonoSingleton<NewMapManagerComponent>.Instance.transform.GetChildrenRecursive(false)
                        .Where(transform1 => transform1.name == "DistanceDebug")
                        .ForEach(transform1 => { GameObject.Destroy(transform1.gameObject); });

                    Stopwatch stopwatch = Stopwatch.StartNew();
                    // The cost callback charges 0.5 for every edge, neighbours come from each
                    // node's neighbour data, and every node is accepted. The stopwatch reading is
                    // not used in this view.
                    GenericDijkstra<MapNodeDataComponent> instance =
                        new GenericDijkstra<MapNodeDataComponent>(100, (node, nbr) => 0.5f,
                            i => i.neighbourdata.neighbourNodes,
                            (component, dataComponent) => true);
                    MapNodeDataComponent currentNode = MonoSingleton<NewMapManagerComponent>.Instance.gameLogic
                        .currentNode;
                    instance.Calculate(currentNode);
                    stopwatch.Stop();

                    foreach (MapNodeDataComponent mapNodeDataComponent in instance.GetBetweenDistances(0,
                        dropdown.dropdown.value + (currentNode.isIntermediate ? 0.5f : 1f) + 0.1f))
                    {
                        // Each node in range gets a cube at 0.3 scale, parented at the node's
                        // origin and named so the next Show can find and destroy it.
                        GameObject primitive =
                            GameObject.CreatePrimitive(PrimitiveType.Cube);
                        primitive.name = "DistanceDebug";
                        primitive.transform.localScale = Vector3.one * 0.3f;
                        primitive.transform.parent = mapNodeDataComponent.transform;
                        primitive.transform.localPosition = Vector3.zero;
                    }
                });
                return container.gameObject;
            });


            tabMapDev.AddToggableCustomView("EMERGENT", () =>
            {
                DebugPanelItemContainer container = DebugPanelHelper.Container();

                DebugPanelDataItemScrollableLabelTMP label = DebugPanelHelper.ScrollableLabelTMP();
                Destroy(label.title.gameObject);
                label.layoutElement.minWidth = 700f;
                label.layoutElement.minHeight = 400f;
                label.text.color = Color.white;
                container.AddItem(label);
                // A one-slot array used as a mutable box. The update closure reads and writes slot
                // 0 across calls to remember the last result it rendered, so the text is rebuilt
                // only when the reference changes.
                EmergentResult[] resultCache = new EmergentResult[] {null};
                IMapManager instanceMapManager = MetagameManager.instance.MapManager;
                label.text.text = "NONE";


                container.updateAction = c =>
                {
                    EmergentResult emergentInterruptResult = instanceMapManager.EmergentInterruptResult;
                    // The first check against the cached null passes whenever a result is present.
                    // When EmergentInterruptResult is null, the label goes back to "NONE" and the
                    // cache is cleared.
                    if (emergentInterruptResult == null)
                    {
                        label.text.text = "NONE";
                        resultCache[0] = null;
                    }
                    else if (emergentInterruptResult != resultCache[0])
                    {
                        System.Text.StringBuilder builder = new System.Text.StringBuilder();
                        builder.AppendFormat("Node: {0}\n", emergentInterruptResult.node.nodeId);

                        // Renders one line per result. Each line shows priority and slots (NONE
                        // when there is no data), then the quest id in red for the elected
                        // definition and white otherwise. The id is struck through when data is
                        // missing or priority is 0, and bold when its priority equals that of the
                        // elected quest's entry. Adventure and game counts follow as (count/max).
                        Action<List<Result>, MapQuestDefinition> printResult =
                            (list, elected) =>
                            {
                                // The elected quest's own entry sets the priority that other lines
                                // are bolded against. If the elected quest is not in the list,
                                // nothing is bold.
                                Result firstPriority = list.FirstOrDefault(g => g.quest == elected);
                                foreach (Result result in list)
                                {
                                    bool isHighlighted = firstPriority != null && result.data != null &&
                                                         firstPriority.data.priority == result.data.priority;
                                    bool isNone = result.data == null || result.data.priority == 0;
                                    builder.AppendFormat("{0} {1} ",
                                        result.data != null ? result.data.priority.ToString() : "NONE",
                                        result.data != null ? result.data.slots.ToString() : "NONE");

                                    if (isNone)
                                    {
                                        builder.AppendFormat("<s>");
                                    }

                                    if (isHighlighted)
                                    {
                                        builder.AppendFormat("<b>");
                                    }

                                    builder.AppendFormat("<color={1}>{0}</color>", result.quest.id,
                                        result.quest == elected ? "\"red\"" : "\"white\"");
                                    if (isHighlighted)
                                    {
                                        builder.AppendFormat("</b>");
                                    }

                                    if (isNone)
                                    {
                                        builder.AppendFormat("</s>");
                                    }

                                    // Each count pair is wrapped in strike-through once its count
                                    // reaches its max. Example: a result at 2/2 in the adventure
                                    // and 3/10 in the game ends with a struck (2/2) followed by a
                                    // plain (3/10).
                                    builder.WrapIf("<s>", "</s>",
                                        result.countInAdventure >= result.maxInAdventure, () =>
                                        {
                                            builder.AppendFormat(" ({0}/{1})",
                                                result.countInAdventure, result.maxInAdventure);
                                        });
                                    builder.WrapIf("<s>", "</s>",
                                        result.countInGame >= result.maxInGame, () =>
                                        {
                                            builder.AppendFormat(" ({0}/{1})",
                                                result.countInGame, result.maxInGame);
                                        });
                                    builder.AppendLine();
                                }
                            };

                        // The fixed results always print; the chance results print only when that
                        // list is present.
                        builder.AppendFormat($"Fixed\n");
                        printResult(emergentInterruptResult.fixedResults, emergentInterruptResult.definition);

                        if (emergentInterruptResult.chanceResults != null)
                        {
                            builder.AppendFormat($"\nByChance\n");
                            printResult(emergentInterruptResult.chanceResults, emergentInterruptResult.definition);
                        }

                        label.text.text = builder.ToString();
                        // Caching after rendering means later updates skip the rebuild for as long
                        // as the manager returns this same object.
                        resultCache[0] = emergentInterruptResult;
                    }
                };
                // Run once by hand right after assignment, so the label is filled before the view
                // is returned.
                container.updateAction(container);
                return container.gameObject;
            });

            tabMapDev.genericPanel.AddButton($"100% EMERGENT", button =>
            {
                // Sets the emergent interrupt chance on the loaded adventure config to 1, the top
                // of a 0-to-1 chance.
                MetagameManager.instance.GameManager.LoadedAdventureConfig.emergentInterruptChance = 1f;
            });
            tabMapDev.genericPanel.AddButton($"EMERGENT CANDIDATES", button =>
            {
                // Reads the node currently selected on the map; with no selection it only logs a
                // warning.
                MapNodeDataComponent selectedNode = MonoSingleton<NewMapManagerComponent>.Instance.spotNodeSelected;
                if (selectedNode == null)
                {
                    Debug.LogWarning("No node selected");
                    return;
                }

                // Logs the emergent group entries that EmergentEventManager returns for that node,
                // one per line.
                List<string> insideDefinitions = EmergentEventManager.GetEmergentGroup(selectedNode);
                Debug.Log($"EMERGENTS\n" + string.Join("\n", insideDefinitions));
            });
            // The second callback keeps the button clickable only while game logic is waiting for
            // input.
            tabMapDev.genericPanel.AddButton("FORCE REENTER", button => { MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.Reenter(); }, button => {
                button.Button.interactable = MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.IsWaitingForInput;
            });
            {

                {
                    // Unlike the toggled views, this one is built right away and added with
                    // AddCustomView. Its node and quest dropdowns are therefore filled from the
                    // map and quest ids as they are at Start.
                    var container = DebugPanelHelper.Container();
                    container.title.text = "Change Quest Immediate";
                    tabMapDev.AddCustomView("CodeCHANGEQUESTImmediateCHEAT", container.gameObject);

                    DebugPanelDataItemDropdown dropdownNode = DebugPanelHelper.Dropdown();
                    container.AddItem(dropdownNode);
                    dropdownNode.dropdown.options = MonoSingleton<NewMapManagerComponent>.Instance.map.nodes
                        .OrderBy(component => component.nodeId)
                        .Select(component => component.nodeId)
                        .ToList();
                    dropdownNode.title.text = "Node";

                    DebugPanelDataItemDropdown dropdownQuest = DebugPanelHelper.Dropdown();
                    container.AddItem(dropdownQuest);
                    dropdownQuest.dropdown.options = MetagameManager.instance.MapManager.GetAllQuestDefinitionIds()
                        .OrderBy(s => s)
                        .Select(s => s)
                        .ToList();
                    dropdownQuest.title.text = "Quest";



                    DebugPanelDataItemButton button = DebugPanelHelper.Button("GO");
                    button.title.text = "";
                    container.AddItem(button);


                    var replaceQuestAction = new UnityEngine.Events.UnityAction(() =>
                    {
                        // A dropdown value of -1 means no option is chosen. In that case the map's
                        // selected node is used instead of a node looked up by id.
                        MapNodeDataComponent mapNodeDataComponent = dropdownNode.dropdown.value == -1
                            ? MonoSingleton<NewMapManagerComponent>.Instance.spotNodeSelected
                            : MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(
                                dropdownNode.dropdown.options[dropdownNode.dropdown.value]);
                        var questId = dropdownQuest.dropdown.options[dropdownQuest.dropdown.value];
                        MapQuestDefinition mapQuestDefinition =
                            MetagameManager.instance.MapManager.GetMapQuestDefinition(questId);
                        // The node's existing quest status is passed to ReplaceQuest together with
                        // the new definition.
                        MapQuestStatus questStatus = mapNodeDataComponent.runtime.questStatus;
                        MonoSingleton<NewMapManagerComponent>.Instance.ReplaceQuest(questStatus, mapQuestDefinition);
                    });
                    button.button.onClick.AddListener(replaceQuestAction);
                    DebugPanelDataItemButton buttonReveal = DebugPanelHelper.Button("REVEAL");
                    buttonReveal.title.text = "";
                    container.AddItem(buttonReveal);
                    buttonReveal.button.onClick.AddListener(() =>
                    {
                        (dropdownNode.dropdown.value == -1
                            ? MonoSingleton<NewMapManagerComponent>.Instance.spotNodeSelected
                            : MonoSingleton<NewMapManagerComponent>.Instance.FindNodeById(
                                dropdownNode.dropdown.options[dropdownNode.dropdown.value])).RevealNode();
                    });
                    // Replaces the quest, saves, then restarts game logic, so the replacement is
                    // already in the saved game when the restart happens.
                    DebugPanelDataItemButton buttonWithRestart = DebugPanelHelper.Button("WITHRESTART");
                    buttonWithRestart.title.text = "";
                    container.AddItem(buttonWithRestart);
                    buttonWithRestart.button.onClick.AddListener(() =>
                    {
                        replaceQuestAction();
                        MetagameManager.instance.SaveGameManager.Save();
                        MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.Restart();
                    });


                    // All three buttons share one rule: they are usable when there is a node,
                    // either selected on the map or chosen in the dropdown, and a quest is chosen.
                    container.updateAction = control =>
                    {
                        button.button.interactable = (MonoSingleton<NewMapManagerComponent>.Instance.spotNodeSelected !=
                                                      null || dropdownNode.dropdown.value != -1) &&
                                                     dropdownQuest.dropdown.value != -1;
                        buttonReveal.button.interactable = button.button.interactable;
                        buttonWithRestart.button.interactable = button.button.interactable;
                    };
                }
            }

            tabMapDev.genericPanel.AddButton($"DistanceToNodes", button =>
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                // Same graph setup as the DISTAANCE view. Here it logs the elapsed time and, for
                // each node the search explored, the path length and node ids from the current
                // node.
                GenericDijkstra<MapNodeDataComponent> getDistances = new GenericDijkstra<MapNodeDataComponent>(100,
                    (component, dataComponent) => 0.5f, component => component.neighbourdata.neighbourNodes,
                    (component, dataComponent) => true);
                MapNodeDataComponent currentNode = MonoSingleton<NewMapManagerComponent>.Instance.gameLogic
                    .currentNode;
                getDistances.Calculate(currentNode);
                stopwatch.Stop();
                UnityEngine.Debug.Log("Time: " + stopwatch.Elapsed.TotalSeconds);
                foreach (MapNodeDataComponent node in getDistances.exploredNodes)
                {
                    var path = getDistances.GetPath(node);
                    UnityEngine.Debug.Log(
                        $"FROM: {currentNode.nodeId} - TO: {node.nodeId} - {path.Count} ({string.Join("|", path.Select(component => component.nodeId))})");
                }
            });
            tabMapDev.AddToggableCustomView("GUILD CONTEXT", () =>
            {
                DebugPanelItemContainer container = DebugPanelHelper.Container();
                DebugPanelDataItemScrollableLabelTMP label = DebugPanelHelper.ScrollableLabelTMP();
                label.title.text = " GUILD CONTEXT";
                label.layoutElement.minWidth = 700f;
                label.layoutElement.minHeight = 400f;
                label.text.color = Color.white;
                container.AddItem(label); 
                // Rebuilt on every call, with one line per guild context key and its value as
                // text.
                container.updateAction = c =>
                {
                    var builder = new System.Text.StringBuilder();
                    // Iterates the guild context's datas dictionary, so the line order is whatever
                    // that dictionary yields.
                    foreach (KeyValuePair<string, SerializableAbilityContext.SerializableAbilityContextItem> keyValuePair in MetagameManager.instance.GuildManager.context.datas)
                    {
                        builder.AppendFormat("{0} - {1}\n", keyValuePair.Key, keyValuePair.Value.AsString());
                    }
                    label.text.text = builder.ToString();
                };
                // Called once right away so the label has content before the container is
                // returned.
                container.updateAction(container);
                return container.gameObject;
            });
            // Opens the separate SRDebug panel.
            tabMapDev.genericPanel.AddButton($"SROptions",
                button => { SRDebug.Instance.ShowDebugPanel(); });

            // The UPGRADES view is built by AtlasDebugPanel.UpgradeCheatProvider, called with
            // true.
            tabMapDev.AddToggableCustomView("UPGRADES", AtlasDebugPanel.UpgradeCheatProvider(true));
            
            var polishTab = debugPanel.AddTab("POLISH", false);

            // Works the same as COOL FIGHTS, but reads the list from founders.polishFights.
            polishTab.AddToggableCustomView("LOAD FIGHT", () =>
            {
                DebugPanelItemContainer container = DebugPanelHelper.Container();
                container.title.text = "FIGHTS";
                DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
                container.AddItem(dropdown);
                List<string> coolFights = MetagameManager.instance.MapManager.Config
                    .GetConfig<Func<List<string>>>("founders.polishFights")();

                dropdown.dropdown.options = coolFights
                    .Select(s => s)
                    .ToList();
                dropdown.title.text = "Fight";
                DebugPanelDataItemButton buttonProvinceNextQuest = DebugPanelHelper.Button("GO");
                buttonProvinceNextQuest.title.text = "";
                container.AddItem(buttonProvinceNextQuest);

                buttonProvinceNextQuest.button.onClick.AddListener(() =>
                {
                    debugPanel.ToggleVisibility();
                    CinematicMapHelper cinematicMapHelper = new CinematicMapHelper();
                    string fight = dropdown.dropdown.options[dropdown.dropdown.value];

                    cinematicMapHelper.EnqueueEphemeralQuest(fight);
                    cinematicMapHelper.ReenterNode();
                });
                return container.gameObject;
            });

            // Adds four recruit views, one per party slot, numbered 1 to 4 in their titles.
            for (var index = 0; index < 4; index++)
            {

                // Copies the loop variable so each view's callbacks keep their own slot index. The
                // for variable itself is shared across iterations and would read 4 once the loop
                // ends.
                int i = index;
                {
                    polishTab.AddToggableCustomView($"RECRUIT UNIT {i + 1}", () =>
                    {
                        DebugPanelItemContainer container = DebugPanelHelper.Container();

                        // Level-1 definitions tagged Legend or Minion but never Placeholder,
                        // sorted by id. The dropdown index therefore maps straight back into this
                        // list.
                        var definitions = UnityDefinitionsParser.instance.Definitions.Values
                            .Where(definition =>
                            {
                                if (!definition.cinematicTags.Contains("Placeholder"))
                                {
                                    if (definition.cinematicTags.Contains("Legend") ||
                                        definition.cinematicTags.Contains("Minion"))
                                    {
                                        if (definition.stats.ContainsKey("level"))
                                        {
                                            return definition.stats["level"] == 1;
                                        }
                                    }
                                }

                                return false;
                            })
                            .OrderBy(u => u.id)
                            .ToList();


                        DebugPanelDataItemDropdown dropdown = DebugPanelHelper.Dropdown();
                        dropdown.dropdown.options = definitions
                            .Select(definition => definition.id)
                            .ToList();
                        dropdown.title.text = "UNIT" + (i + 1);
                        container.AddItem(dropdown);

                        // This button is created without a label argument, and its title is
                        // cleared below.
                        DebugPanelDataItemButton button = DebugPanelHelper.Button();
                        button.title.text = "";

                        container.AddItem(button);

                        button.button.onClick.AddListener(() =>
                        {
                            List<Hero> heroes = MetagameManager.instance.HeroManager.GetAllHeroes();
                            Hero newInstance =
                                MetagameManager.instance.HeroManager.CreateHero(definitions[dropdown.dropdown.value].id);
                            // Slot i is replaced when the party already has more than i heroes;
                            // otherwise the new hero is appended. Example: with 2 heroes, RECRUIT
                            // UNIT 4 (i = 3) adds the new hero as the third, not at slot 4.
                            if (i >= heroes.Count())
                            {
                                heroes.Add(newInstance);
                            }
                            else
                            {
                                heroes[i] = newInstance;
                            }


                            // The map hero bar is redrawn so the changed list shows without
                            // reopening anything.
                            MonoSingleton<NewMapManagerComponent>.Instance.UpdateMapHeroBar();


                            // Grants a hundred stars' worth of guild experience after each
                            // recruit.
                            MetagameManager.instance.GuildManager.GainXP(
                                MetagameManager.instance.GuildManager.XpPerStar * 100);
                        });
                        return container.gameObject;
                    });
                }
            }
        }
    }

    /// <summary>
    /// Opens the team management window with the given heroes. When the window reports the original
    /// and final party, AfterRecruit applies the change and the map hero bar is redrawn. The method
    /// is virtual, so a subclass can change how the offer is presented.
    /// </summary>
    public virtual void LoadTeamManageStore(UITeamManage teamManage, List<Hero> heroes)
    {
        teamManage.SetupUITeamManage("The Prancing Yoni", heroes, (origHeroes, finalHeroes) =>
        {
            MetagameManager.instance.HeroManager.AfterRecruit(origHeroes, finalHeroes);
            MonoSingleton<NewMapManagerComponent>.Instance.UpdateMapHeroBar();
        });
        teamManage.OpenWindow();
    }

    private void Update()
    {
        // Shift+H works only while the debug panel is enabled, and either Shift key counts.
        if (!CheatDebugController.DEBUG_PANEL_ENABLED)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                ToggleUIShown();
            }
        }
    }

    private void ToggleUIShown()
    {
        // A non-empty list means the HUD is hidden, so this branch restores it.
        if (hideUICheatPanelsToReenableInteractable.Count > 0)
        {
            // Restores only what the hide branch changed, then clears both lists so the next call
            // hides again.
            uiMapWindowsVisualController.canvasGroup.alpha = 1f;
            foreach (CanvasGroup canvasGroup in hideUICheatPanelsToReenableInteractable)
            {
                canvasGroup.interactable = true;
            }

            hideUICheatPanelsToReenableInteractable.Clear();
            foreach (CanvasGroup canvasGroup in hideUICheatPanelsToReenableBlockRaycast)
            {
                canvasGroup.blocksRaycasts = true;
            }

            hideUICheatPanelsToReenableBlockRaycast.Clear();
            // Listeners are notified after every change of canvas group state, in both branches.
            Util.MegaBroadcastMessage("OnCanvasGroupChanged", null);
            // Turns back on the world input blocker image that the hide branch switched off.
            MonoSingleton<NewMapManagerComponent>.Instance.GetComponent<UIManager>().canvasWorldInputBlock
                .GetComponent<Image>().enabled = true;
        }
        else
        {
            // Collects only active canvas groups (false excludes inactive ones), including the one
            // on the root object itself.
            List<CanvasGroup> canvasGroups =
                uiMapWindowsVisualController.canvasGroup.GetComponentsInChildren<CanvasGroup>(false).ToList();
            // The root is hidden through alpha; interactivity and raycast blocking are handled per
            // group below.
            uiMapWindowsVisualController.canvasGroup.alpha = 0f;
            // Only groups that are currently interactable are recorded and switched off, so the
            // show branch leaves already-off groups alone.
            this.hideUICheatPanelsToReenableInteractable.AddRange(canvasGroups.Where(group => group.interactable));
            foreach (CanvasGroup canvasGroup in hideUICheatPanelsToReenableInteractable)
            {
                canvasGroup.interactable = false;
            }

            // Raycast blocking is recorded and switched off the same way, in its own list.
            this.hideUICheatPanelsToReenableBlockRaycast.AddRange(canvasGroups.Where(group => group.blocksRaycasts));
            foreach (CanvasGroup canvasGroup in hideUICheatPanelsToReenableBlockRaycast)
            {
                canvasGroup.blocksRaycasts = false;
            }

            Util.MegaBroadcastMessage("OnCanvasGroupChanged", null);


            DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
            if (debugPanel != null)
            {
                // The debug panel's own button is hidden as well.
                debugPanel.MakeButtonInvisible();
            }

            // Disabling the blocker's image lets world input through while the HUD is hidden.
            MonoSingleton<NewMapManagerComponent>.Instance.GetComponent<UIManager>().canvasWorldInputBlock
                .GetComponent<Image>().enabled = false;
        }
    }
}
