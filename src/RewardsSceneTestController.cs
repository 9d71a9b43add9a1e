/*
 * Builds reward views for manual testing. Recreate turns the inspector samples into
 * ResultDescription objects, using the current heroes as targets. LoadSampleQuest instead takes
 * the descriptions from the first results entry of a named quest definition. Both paths end in
 * Load, which clears buttonHolder and adds one prefab copy per description.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.Rewards;
using UnityEngine;

public class RewardsSceneTestController : MonoBehaviour
{
	[System.Serializable]
	public class RewardDescriptionSample
	{
		public string kind;
		public int targetId;
		public int value;
		public string stringValue;
		
		string[] kinds = new string[]
		{
		"guild.attribute",
		"unit.attribute",
		"doDamage",
		"doHeal",
		"applyModifier",
		"changeModifier",
		"gainXP",
		"giveXP",
		"text",
		"item",
		"darkness"
		};
		
	}
	
	public List<RewardDescriptionSample> rewards;
	public RectTransform buttonHolder;
	
	public RewardViewComponent rewardViewPrefab;

	void Awake()
	{
		// The prefab is hidden, so copies start inactive and Load activates each one after
		// SetReward.
		rewardViewPrefab.gameObject.SetActive(false);
	}
	
	public void Recreate()
	{
		buttonHolder.transform.GetChildren().ToArray().ForEach((transform1 =>
		{
			Destroy(transform1.gameObject);
		}));
 
		var party = MetagameManager.instance.HeroManager.GetAllHeroes();
		
		var resultDescriptions = rewards.Select(sample =>
		{
			Hero target = null;
			// Only ids from 1 to party.Count-1 pick a hero. With four heroes, targetId 3 gives
			// party[3], while 0, 4 or a negative id leaves target null.
			if(sample.targetId >0 && sample.targetId < party.Count)
			{
				target = party[sample.targetId];
			}
			
			return new ResultDescription()
			{
				kind = sample.kind,
				stringValue = sample.stringValue,
				target = target,
				value = sample.value
			};
		}).ToList();
 
		Load(resultDescriptions);
	}

	public void LoadSampleQuest()
	{
		var definition = MetagameManager.instance.MapManager.GetMapQuestDefinition("RewardResultGUITest");
		
		// The results are generated with an empty parameter dictionary, and only their Description
		// values are kept.
		var resultDescriptions = definition.results.First().Value.Get(new Dictionary<string, object>()).Select(result => result.Description).ToList();
		Load(resultDescriptions);
	}
 
	public void Load(List<ResultDescription> resultDescriptions)
	{
		// Destroy takes effect at the end of the frame, so children are collected into an array
		// first and the new views are added alongside the old ones until then.
		buttonHolder.transform.GetChildren().ToArray().ForEach((transform1 =>
		{
			Destroy(transform1.gameObject);
		}));
 
		foreach(var resultDescription in resultDescriptions)
		{
			var rewardView = Instantiate(rewardViewPrefab, buttonHolder);
			rewardView.SetReward(resultDescription);
			rewardView.gameObject.SetActive(true);
		}
	}
	
}
