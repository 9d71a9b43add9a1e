/*
 * Replays recorded savegame history for inspection. Start groups the history files into saves by
 * the name of their parent directory and fills the dropdown with them. SelectSave loads every step
 * file of the chosen save, works out elapsed times, and either creates the map or clears it for
 * reuse. Load applies the step chosen by the slider to the global managers, then refreshes node
 * visuals, the party and banner positions, and the text panels. PlayCoroutine steps through all
 * snapshots with delays, and SplitHistory writes the steps up to the current one as a new history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.Legends;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Map.Visuals;
using Elrizo.Legends.View.Screens.Transition;
using UnityEngine;
using UnityEngine.UI;

public class SavegameExplorerController : MonoBehaviour
{
	private MapNodesHelper mapNodesHelper;
	
	public MapContentData map;
	
	public NodeSlotComponent nodeSlotPrefab;

	public Slider playSlider;
	
	public GameObject party;
	
	public GameObject banner;
    
	public Dropdown saveIdDropdown;
	public Text stepIdText;
	public Text questStatusText;
	public Text stateText;
	public Text stateDescText;
	public Text nodeText;
	public MapHeroBarComponent heroBar;
	public UIInventoryPanel inventory;
	public UIHeroManage heroManage;
	
	public GameObject debugGUI;
    
	public string saveId;
    
	[NonSerialized]
	public List<SaveGame> steps;

	[NonSerialized]
	public List<string> stepIds;
    
	[NonSerialized]
	public List<TimeSpan> stepTimes;
	public int stepToUse;
	
	public string defaultMapContentPrefabName;

	public float playDelay = 0.15f;
    
	/// <summary>
	/// Makes inventory.Initialize run only on the first Load.
	/// </summary>
	bool initializedStuff = false;
	
	private List<IGrouping<string, string>> stepsPerSave;
	
	void Start()
	{
		Debug.LogFormat("SAVEGAMEEXPLORER: Starting");
		SaveGameManager.ClearSave();
		var stepFiles = MetagameManager.instance.SaveGameManager.ListHistory();

		// Each group key is the save's directory name. For example, ".../saveA/123.json" gives
		// GetDirectoryName ".../saveA" and then GetFileName "saveA".
		stepsPerSave = stepFiles.GroupBy((s =>
		{
			var directory = Path.GetDirectoryName(s);
			return Path.GetFileName(directory);
		})) .OrderBy(grouping => grouping.Key)
		                        .ToList();
			
		saveIdDropdown.options = stepsPerSave
		                         .Select((grouping =>
		                         	{
		                         		var option = new Dropdown.OptionData();
                                        var result = MetagameManager.instance.SaveGameManager.LoadHistoryMetadata(grouping.Key);
		                         		var newOption = $"{result.saveId} - {result.device} - {result.description}";
		                         		option.text = newOption;
		                         		return option;
		                         	})
		                         ).ToList();
		// The listener is attached before the value is set, so changing the value fires
		// SelectSave. With exactly one save the value stays 0 and no event fires, which is why the
		// next check calls SelectSave directly.
		saveIdDropdown.onValueChanged.AddListener(SelectSave);
		
		playSlider.minValue = 0;
		
		playSlider.onValueChanged.AddListener(ChangedSlider);
		saveIdDropdown.value = stepsPerSave.Count - 1;

		if (stepsPerSave.Count == 1)
		{
			SelectSave(0);
		}
		
		//Windows enabling in middle of map
		var uimanager = MonoSingleton<UIManager>.Instance;
		var matrix = new UIManager.WindowsVisibilityMatrix();
		matrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
		{
			new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_darkness_level", new UIManager.WindowsVisibilityMatrixDef(false, false)),
			new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, true)),
			new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(true, false)),
		};
		// The hero management window is removed from its old registration and registered again
		// under a new key, with a visibility matrix covering three other windows.
		var originalPair = uimanager.windows.FirstOrDefault(pair => pair.Value.window == heroManage);
		uimanager.windows.Remove(originalPair.Key);
		uimanager.RegisterWindow("map_heroes_admin", heroManage, false, true, matrix);
			
		Debug.LogFormat("SAVEGAMEEXPLORER: Started loaded: {0} savegames", stepsPerSave.Count);
		// A fade screen prefab is created only when none exists, so the Instance call below finds
		// one.
		if (FindObjectOfType<FadeScreen>() == null)
		{
			Instantiate(ResourcesWrapper.Load<GameObject>("Prefabs/HUD/HUDFadeScreens"));
		}
		MonoSingleton<FadeScreen>.Instance.ShowFadeIn(true);
	}

	public void SelectSave(int value)
	{
		playSlider.value = 0;
		Debug.LogFormat("SAVEGAMEEXPLORER: Selected savegame {0} ", value);
		
		var grouping = stepsPerSave[value];
		saveId = grouping.Key;
		
		
		// Names are sorted as strings, which matches time order only while all step file names
		// have the same number of digits.
		stepIds = grouping.Select(s => Path.GetFileName(s))
		                        .OrderBy(s => s)
		                        .ToList();
		
		steps = stepIds.Select((s =>
		{
			var result = MetagameManager.instance.SaveGameManager.LoadHistory(saveId, s);
			return result;
		})).ToList();
		
		stepToUse = 0;
		CalcTimes();	
		// The slider range covers every step index, from 0 to Count-1.
		playSlider.maxValue = steps.Count-1;
		
		//Load map
		var mapPrefabName = steps[0].run.mapSave.mapPrefab;
		var usedMapPrefabName = !string.IsNullOrEmpty(mapPrefabName) ? mapPrefabName : defaultMapContentPrefabName;
		// The instance is renamed to its prefab name, so this comparison can tell when the same
		// map can be reused.
		if (map == null || usedMapPrefabName != map.gameObject.name)
		{
			if (map != null)
			{
				Destroy(map.gameObject);
			}
			
			var extraMapObject = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", usedMapPrefabName));
			extraMapObject.name = usedMapPrefabName;
			extraMapObject.transform.ResetLocal();
			map = extraMapObject.GetComponent<MapContentData>();
				
			mapNodesHelper = new MapNodesHelper();
			mapNodesHelper.PrepareNodes(map);
		}
		else
		{
			// When the map is reused, old visuals and slots are destroyed and nulled so that
			// InitializeVisuals recreates them for the new save.
			foreach(var node in map.nodes)
			{
				if(node.visual != null)
				{
					Destroy(node.visual.gameObject);
					node.visual = null;
				}

				if (node.slot != null)
				{
					Destroy(node.slot.gameObject);
					node.slot = null;
				}
			}
		}
		
		MonoSingleton<UIInventoryPanel>.Instance.processingRefreshRequest = false;
		
		Load();
	}

	public void CalcTimes()
	{
		// File names without extension are parsed as numbers, so a non-numeric name throws.
		// Differences are multiplied by 10000, treating them as milliseconds in TimeSpan ticks.
		// For example, names 1000 and 2500 put step 1 at 15,000,000 ticks, which is 1.5 seconds.
		// The running total equals ticks[i]-ticks[0].
		var ticks = stepIds.Select(Path.GetFileNameWithoutExtension).Select(s => long.Parse(s)).ToList();

		stepTimes = new List<TimeSpan>();
		stepTimes.Add(new TimeSpan(0));
		long duration = 0;
		for(var i=1; i<ticks.Count;i++)
		{
			long ticks1 = ticks[i] * 10000;
			long ticks2 = ticks[i-1] * 10000;
			long miliTicks = ticks1-ticks2;
			duration+=miliTicks;
			stepTimes.Add(new TimeSpan(duration ));
		}
	}

	public void ChangedSlider(float value)
	{
		// The cast truncates, so a value of 2.7 selects step 2.
		stepToUse = (int) value;
		Load();
	}

	[ContextMenu("Load")]
	public void Load()
	{
		Debug.LogFormat( "SAVEGAMEEXPLORER: Loading savegame {0} step: {1} stepId: {2} ", saveId, stepToUse, stepIds[stepToUse] );
		heroManage.CloseWindow(false);

		//Update UI
		var timeSpan = stepTimes[stepToUse];
		// Fields are not padded and days are dropped, so a time of 1 hour, 5 minutes and 3 seconds
		// shows as 1:5:3.
		stepIdText.text = $"[{timeSpan.Hours}:{timeSpan.Minutes}:{timeSpan.Seconds}] - {stepIds[stepToUse]}";
		
		// Loading the step replaces the global manager state, and every read below comes from it.
		MetagameManager.instance.SaveGameManager.Load(steps[stepToUse]);
		var save = MetagameManager.instance.SaveGameManager;
		
		// This must run before the state loop, because it attaches each node's runtime quest
		// status and definition and creates slots and visuals.
		InitializeVisuals();

		//update states
		foreach(var mapNode in map.nodes)
		{
			if (mapNode.isIntermediate) continue;
			if (mapNode.visual == null) continue;
			
			// The state falls back to "default". A node is revealed when its context int is above
			// 0 or its definition starts revealed.
			var state = (string)mapNode.runtime.questStatus.context.GetObject("visualState", "default");
			mapNode.visual.SetState( state );
			var isRevealed = mapNode.runtime.questStatus.context.GetInt("visualRevealed") > 0;
			var questDef = mapNode.runtime.questDefinition;
			if (isRevealed || questDef.startRevealed)
			{
				mapNode.visual.Reveal();
			}
			else
			{
				((MapNodeVisualSimpleSprite)mapNode.visual).Hide();
			}

			if (mapNode.runtime.questStatus.visited)
			{
				mapNode.slot.ShowVisitedNode();
			}
			else
			{
				mapNode.slot.visitedSprite.SetActive(false);
			}
		}
		
		var currentQuestStatus = MetagameManager.instance.MapManager.LastQuestStatus;
		// First throws unless a map node matches the last quest status, so the current node must
		// exist on this map.
		var currentNode = map.nodes.First(node => node.nodeId == currentQuestStatus.nodeId);
		
		party.transform.position = currentNode.transform.position;

		var goToId = MetagameManager.instance.MapManager.GoToNode;
		// The banner marks the GoToNode target when that target is set and differs from the
		// current node. Otherwise it sits on the current node.
		if (goToId != currentQuestStatus.nodeId  && !String.IsNullOrEmpty(goToId))
		{
			var goToNode = map.nodes.First(node => node.nodeId == goToId);
			banner.transform.position = goToNode.transform.position;
		}
		else
		{
			banner.transform.position = currentNode.transform.position;
		}
		
		questStatusText.text = currentQuestStatus.quest.id;
		nodeText.text = currentNode.nodeId;

		stateText.text = $"[{currentQuestStatus.encounters.ToStringArray()}]";
		stateDescText.text = $"{currentQuestStatus.context.ToStringWithoutMeta()}";
		
		LoadHeroBar();
		if(!initializedStuff)
		{
			inventory.Initialize();
			initializedStuff = true;
		}
		MonoSingleton<UIInventoryPanel>.Instance.Refresh(new UIInventoryRefreshRequest());
		
		Debug.LogFormat( "SAVEGAMEEXPLORER: Loaded savegame {0} step: {1} stepId: {2} ", saveId, stepToUse, stepIds[stepToUse] );
	}

	public void LoadHeroBar()
	{
		var datas = MetagameManager.instance.HeroManager.GetAllHeroes();
		heroBar.PopulateHeroBar(datas);
		heroBar.IsInteractable = true;
		inventory.IsInteractable = false;
	}
	
	[ContextMenu("LoadStats")]
	public void LoadStats()
	{
		List<int> foods = new List<int>();
		List<int> loots = new List<int>();
		foreach (var save in steps)
		{
			MetagameManager.instance.SaveGameManager.Load(save);
			var food = MetagameManager.instance.GuildManager.GetFood();
			var loot = MetagameManager.instance.GuildManager.GetLoot();
			foods.Add(food);
			loots.Add(loot);
		}
		
		Debug.LogFormat("VOYAGE RESULT\nFOOD:[{0}]\nLOOT:[{1}]", foods.ToStringArray(), loots.ToStringArray());
	}
	
	public void InitializeVisuals()
	{
		var questStatuses = MetagameManager.instance.MapManager.GetAllQuestStatuses();
		foreach(var questStatus in questStatuses)
		{
			var node = map.nodes.FirstOrDefault(theNode => theNode.nodeId == questStatus.nodeId);

			// Quest statuses whose node is not on this map are skipped.
			if (node == null) continue;
			
			var questName = questStatus.questName;
			// A slot is created once per node with an empty callback and is hidden right away.
			if(node.slot == null) 
			{
				var nodeSlotObj = Instantiate(nodeSlotPrefab, node.transform);
				nodeSlotObj.node = node;
				nodeSlotObj.callback = ( component =>
				{
				} );
				node.slot = nodeSlotObj;
				nodeSlotObj.gameObject.SetActive(true);
				nodeSlotObj.Hide();
			}
			
			var questDefinition = MetagameManager.instance.MapManager.GetMapQuestDefinition(questName);
			
			// A missing definition is only logged. Null is still assigned, and no visual is
			// created for it.
			if (questDefinition == null)
			{
				Debug.LogErrorFormat("Map: Node {0} - questDefinition {1} does not exist", node.nodeId, questName);
			}
			
			node.runtime.questDefinition = questDefinition;
			node.runtime.questStatus = questStatus;
			if (questDefinition != null && questDefinition.visual != null && node.visual == null)
			{
				var mapNodeVisualObject = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", questDefinition.visual), node.transform);
				var mapNodeVisual = mapNodeVisualObject.GetComponent<MapNodeVisual>();
				node.visual = mapNodeVisual;
				mapNodeVisual.transform.ResetLocal();
				mapNodeVisual.node = node;
				mapNodeVisual.Init();
			}
		}		
	}
	
	[ContextMenu("Play")]
	public void Play()
	{
		StartCoroutine((PlayCoroutine()));
	}
	
	/// <summary>
	/// The first step is held for twice the delay and the last step for three times the delay. The
	/// debug GUI is hidden throughout.
	/// </summary>
	public IEnumerator PlayCoroutine()
	{
		debugGUI.SetActive(false);
		stepToUse = 0;
		Load();
		yield return new WaitForSeconds(playDelay * 2);
		stepToUse = 1;
		// The loop ends with stepToUse equal to steps.Count, one past the last index, so it is set
		// back to the last step afterwards.
		while(stepToUse < steps.Count)
		{
			Load();
			yield return new WaitForSeconds(playDelay);
			stepToUse++;
		}
		stepToUse = steps.Count - 1;
		yield return new WaitForSeconds(playDelay*3);
		debugGUI.SetActive(true);
	}
	
	public void SplitHistory()
	{
		// The range includes the current step. For example, stepToUse 4 copies steps 0 to 4 and
		// names the split "splitfrom-<saveId>-<stepId of step 4>".
		var historyToSplit = steps.GetRange(0, stepToUse + 1);
		MetagameManager.instance.SaveGameManager.SplitSavegameHistory(historyToSplit, "splitfrom-" + saveId + "-" + stepIds[stepToUse]);
	}
	
	public void GotoFullMetagame(bool clearSave = false)
	{
		// Clearing the save, resetting the manager instance and changing scene wait until the
		// fade-out has completed.
		MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true, true).OnComplete( () =>
		{
			if(clearSave)
			{
				SaveGameManager.ClearSave();
			}
			MetagameManager.instance = null;
			TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("fullMetagame"));
		});
	}
    
}
