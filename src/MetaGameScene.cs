/*
 * Boot scene that prepares the game and hands off to the first real scene. Start logs the version
 * and applies desktop or console video settings, or a 60 fps cap elsewhere. It then picks a path:
 * in the editor with simulated bundles it hides the UI and calls StartGame unless IsTesting is
 * set. When isFromEditor is false it loads the bundles and the splash scene. StartGame's coroutine
 * fades out, loads bundles one per frame unless assetsLoaded is set, and, with templatePrefab set,
 * registers a test quest or arena from the SaveGameOverrideNew cheat before loading sceneToLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrizo.AssetBundles;
using Elrizo.Legends;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Cheats;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;

public class MetaGameScene : MonoBehaviour {
    public string sceneToLoad;
    public string templatePrefab;
    public Toggle onMapJustMoveForward;
    /// <summary>
    /// Set from their argument by both SetHDAndLoadQuestAssigner and StartGame.
    /// </summary>
    [NonSerialized]
    public static bool usingHD = true;
    public bool isHD {get; set;}
    public bool isFromEditor = true;
    /// <summary>
    /// When true, StartGameCoroutine skips initializing the bundle manager and loading bundles;
    /// this class never sets it.
    /// </summary>
    [NonSerialized]
    public static bool assetsLoaded = false;
    public static bool usingPackedAssets;
    public static bool IsTesting = false;

    private void Awake() {
        var joysticks = Input.GetJoystickNames();
        Debug.Log("INPUT: Detected joysticks - "+joysticks.ToStringArray("|"));
    }
    
    private void Start() {
        var versionInformation = VersionInformation.Load();
        Debug.Log("Starting Legends: " + versionInformation.FullVersion);
        // Stops stack traces from being appended to plain Log messages; warnings and errors keep
        // theirs.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);

        // Other device types get vsync off with a 60 fps target instead of the stored video
        // settings.
        if (SystemInfo.deviceType == DeviceType.Desktop || SystemInfo.deviceType == DeviceType.Console) {
            UIVideoSettingsDialog.ApplyCurrentSettings();
        } else {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60; 
        }

        // When isFromEditor is set but bundles are not simulated, neither branch runs and the
        // canvas stays visible.
        if (isFromEditor && AssetBundleManager.SimulateAssetBundleInEditor)
        {
            FindObjectOfType<Canvas>().gameObject.SetActive(false);
            if (!IsTesting) {
                StartGame(true);
            }
        }
        else if(!isFromEditor)
        {
            FindObjectOfType<Canvas>().gameObject.SetActive(false);
            SetHDAndLoadQuestAssigner(true);
        }
    }

    /// <summary>
    /// Loads the same eight bundles as StartGameCoroutine, all in one frame, then the splash scene;
    /// it does not set assetsLoaded.
    /// </summary>
    public void SetHDAndLoadQuestAssigner(bool isHD){
        MetaGameScene.usingHD = isHD;

        AssetBundleManager.SetSourceAssetBundleDirectory("AssetBundles");
        AssetBundleManager.Instance.Initialize();

        List<string> initBundles = new List<string> {
            AssetBundleIds.IMAGES,
            "stuff",
            "units",
            "scenario",
            "scenes",
            "templates",
            "spritesheets",
            AssetBundleIds.SOUNDS
        };

        foreach(string bundle in initBundles) {
            AssetBundleManager.LoadAssetBundle(bundle);
        }
        
        AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("splashScreen"), false);
    }
    
    public void StartGame(bool hd) {
        MetaGameScene.usingHD = hd;
        StartCoroutine(StartGameCoroutine(hd));
    }
    
    public IEnumerator StartGameCoroutine(bool hd) {
        FadeScreen fade = MonoSingleton<FadeScreen>.Instance;
        // With a FadeScreen singleton the fade starts, the object named Canvas is hidden and one
        // second passes; without one only a frame is skipped.
        if (fade != null) {
            fade.ShowFadeOut(true);
            GameObject.Find("Canvas").gameObject.SetActive(false);
            yield return new WaitForSeconds(1.0f);
        } else {
            yield return null;
        }

        yield return null;

        if (!assetsLoaded) {
            AssetBundleManager.SetSourceAssetBundleDirectory("AssetBundles");
            AssetBundleManager.Instance.Initialize();

            List<string> initBundles = new List<string> {
                AssetBundleIds.IMAGES,
                "stuff",
                "units",
                "scenario",
                "scenes",
                "templates",
                "spritesheets",
                AssetBundleIds.SOUNDS
            };

            foreach(string bundle in initBundles) {
                AssetBundleManager.LoadAssetBundle(bundle);
                // Yielding after each bundle spreads the eight loads over eight frames.
                yield return null;
            }
        }
        
        var fadeScreen = FindObjectOfType<FadeScreen>();
        var hasFadeScreen = fadeScreen != null;

        // A template name marks a level-editor run: packed assets are off, and a quest or arena is
        // built around the template.
        if(!string.IsNullOrEmpty(templatePrefab) ){ 
            MetaGameScene.usingPackedAssets = false;

            SaveGameOverrideNew cheat = FindObjectOfType<SaveGameOverrideNew>();
            // Arena runs put the template in as the arena combat and create no quest.
            if (cheat != null && cheat.isArena) {
                MetagameManager.instance.ArenaManager.SetupArena(null);
                MetagameManager.instance.ArenaManager.Combat = templatePrefab;
                cheat.OverrideHeroes();
                cheat.OverrideQuestContext();
                cheat.OverrideArenaDiversifiers();
            } else {
                if (cheat != null) {
                    cheat.OverrideHeroes();
                    cheat.OverrideDarkness();
                    cheat.OverrideUpgradeLevels();
                }

                // preserve context for editor calls
                if (cheat == null || string.IsNullOrEmpty(cheat.QuestToUse)) {
                    // No cheat or no QuestToUse gives a one-encounter quest holding only the
                    // template; every quest path registers at test_node and marks it as the last
                    // visited node.
                    var nodeId = "test_node";
                    // A fresh Guid keeps each test quest's instance id distinct.
                    var mapQuestStatus = new MapQuestStatus {
                        questInstanceId = Guid.NewGuid().ToString(),
                        questName = "LevelEditorQuest",
                        encounters = new List<string>{templatePrefab},
                        nodeId = nodeId
                    };
                    
                    MetagameManager.instance.MapManager.AddQuestStatus(mapQuestStatus);
                    MetagameManager.instance.MapManager.LastNodeVisited = nodeId;
                } else if (cheat.QuestToUse.StartsWith("$")) {
                    // A leading $ gives a pipe-separated encounter list where # stands for the
                    // template, e.g. "$a|#|b" with template t gives [a, t, b].
                    var encounters = cheat.QuestToUse.Substring(1).Split('|').Select(s => s.Equals("#") ? templatePrefab : s).ToList();
                    var nodeId = "test_node";
                    var mapQuestStatus = new MapQuestStatus {
                        questInstanceId = Guid.NewGuid().ToString(),
                        questName = "LevelEditorQuest",
                        encounters = encounters,
                        nodeId = nodeId
                    };
                    
                    MetagameManager.instance.MapManager.AddQuestStatus(mapQuestStatus);
                    MetagameManager.instance.MapManager.LastNodeVisited = nodeId;
                } else {
                    // Otherwise QuestToUse names a quest definition whose encounters are copied,
                    // and any entry equal to the template's trimmed nameAlias becomes the template
                    // name, e.g. [x, y] with alias " y " gives [x, templatePrefab]; entries
                    // themselves are not trimmed.
                    var questDef = MetagameManager.instance.MapManager.GetMapQuestDefinition(cheat.QuestToUse);
                    var nodeId = "test_node";
                    var mapQuestStatus = new MapQuestStatus {
                        questInstanceId = Guid.NewGuid().ToString(),
                        questName = questDef.id,
                        nodeId = nodeId
                    };
                    var newTemplateName = AssetBundleManager.LoadAsset<GameObject>("templates", templatePrefab).GetComponent<EncounterTemplate>().nameAlias;
                    var encounters = questDef.encounters.ToList();
                    for (int i = 0; i < encounters.Count; i++) {
                        var encounter = encounters[i];
                        if (encounter.Equals(newTemplateName.Trim())) {
                            encounters[i] = templatePrefab;
                        }
                    }
                    mapQuestStatus.encounters = encounters;
                    MetagameManager.instance.MapManager.AddQuestStatus(mapQuestStatus);
                    MetagameManager.instance.MapManager.LastNodeVisited = nodeId;
                }

                // Runs after the quest is registered, so the cheat's context and custom event come
                // after it.
                if (cheat != null) {
                    cheat.OverrideQuestContext();
                    cheat.TriggerCustomEvent();
                }
            }
        } else {
            // Without a template, packed assets are used everywhere except the Windows and macOS
            // editors.
            MetaGameScene.usingPackedAssets = Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor;
        }
        
        // Every branch ends by loading the target scene, looked up by name in SceneDB, from the
        // scenes bundle.
        AssetBundleManager.LoadScene("scenes", SceneDB.GetScene(sceneToLoad), false);
    }
}
