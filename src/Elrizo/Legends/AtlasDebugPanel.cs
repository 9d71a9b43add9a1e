/*
 * Registers cheat buttons on the debug panel's default tab, a CONFIG tab that exists only on the
 * macOS standalone player, and a DEV tab. Most buttons change state through
 * MetagameManager.instance.Player and then save. Several set MetagameManager.instance to null
 * before loading the atlasGame scene again. UpgradeCheatProvider is separate from Start: it
 * returns a factory that builds six upgrade-level dropdowns and a SET button, and it passes inRun
 * to both the read and the write calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Elrizo.AssetBundles;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Metagame.Screens.UnlockReward;
using Elrizo.Legends.View.Screens.Transition;

namespace Elrizo.Legends
{
	public class AtlasDebugPanel : MonoBehaviour
	{
	    /// <summary>
	    /// The message name that Hero Random Progression broadcasts after it changes hero XP.
	    /// </summary>
	    public const string CHEATUPDATEHEROXPMESSAGE = "CHEATUpdatedHeroXP";

		private void Start()
		{
			DebugPanelController panel = DebugPanelController.GetDebugPanel();
			// With no debug panel, Start returns before any tab or button is created.
			if (panel == null) return;
			
			DebugPanelTab tab = panel.defaultTab;
			tab.genericPanel.AddButton("Clear ALL", button =>
			{
				SaveGameManager.ClearSave();
				// MetagameManager.instance is cleared before the scene loads. Clear Run, Unlock
				// Adventures and Reload Scene use the same null-then-reload order.
				MetagameManager.instance = null;
				AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("atlasGame"), false);
			},null);
			tab.genericPanel.AddButton("Clear Run", button =>
			{
				MetagameManager.instance.SaveGameManager.DeleteRun(true);
				MetagameManager.instance = null;
				AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("atlasGame"), false);
			},null);
			// The label is read once here; the click handler rewrites it after each change.
			tab.genericPanel.AddButton(string.Format("Difficulty\n{0}",MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty), button =>
			{
				var difficulty = MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty;
				AdventureDifficulty[] possibleValues = ((AdventureDifficulty[]) Enum.GetValues(typeof(AdventureDifficulty)));
				// Moves to the next enum value and wraps around at the end. With three values and
				// the current one at index 2, (2 + 1) % 3 gives 0.
				var newIndex = (possibleValues.ToList().IndexOf(difficulty) + 1) % possibleValues.Length;
				var newDifficulty = possibleValues[newIndex];
				MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty = newDifficulty;
				button.Text.text = string.Format("Difficulty\n{0}",newDifficulty);

			},null);
			tab.genericPanel.AddButton("Difficulty\nChoose", button =>
			{
				GameObject.Instantiate(DataHelper.LoadDifficultySelectionPopup());
			},null);
			tab.genericPanel.AddButton("Unlock\nSkills", button =>
			{
				IHeroRosterManager heroProgressManagerAPI = MetagameManager.instance.Player.HeroRosterManager;
				var ids = heroProgressManagerAPI.HeroIds();
				foreach (var id in ids)
				{
					if (heroProgressManagerAPI.IsUnlocked(id))
					{
						// Adds a large fixed amount of XP to each unlocked hero only, and then the
						// scene is loaded again.
						heroProgressManagerAPI.GainXP(id, 1073741823);
					}
				}
				AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("atlasGame"), false);
			},null);
			tab.genericPanel.AddButton("Hero\nRandom\nProgression", button =>
			{
				IHeroRosterManager heroProgressManagerAPI = MetagameManager.instance.Player.HeroRosterManager;
				var ids = heroProgressManagerAPI.HeroIds();
				var brackets = HeroRosterManager.XP_BRACKETS;
				foreach (var id in ids)
				{
					if (heroProgressManagerAPI.IsUnlocked(id))
					{
						var maxSkill = heroProgressManagerAPI.GetHeroMaxLevel(id);
						// Only the first maxSkill brackets can be chosen. A max level of 3 allows
						// brackets 0 to 2.
						var possibleBrackets = brackets.Take(maxSkill);
						var xpBracket = possibleBrackets.Random();
						var randomXp = UnityEngine.Random.Range(xpBracket.min, xpBracket.max);
						var currentXp = heroProgressManagerAPI.GetXP(id);
						// Passes the difference between the random target and the current XP,
						// which can be negative. A current XP of 500 and a target of 320 give
						// -180.
						var gainXpByDifferent = randomXp - currentXp;
						heroProgressManagerAPI.GainXP(id, gainXpByDifferent);
					}
				}
				
				// Broadcast once, after all heroes are updated, and before saving.
				Util.MegaBroadcastMessage(CHEATUPDATEHEROXPMESSAGE, null);
				MetagameManager.instance.SaveGameManager.Save();

			},null);
			tab.genericPanel.AddButton("Unlock\nAdventures", button =>
			{
				foreach (var adventureDefinition in MetagameManager.instance.Player.AdventureManager.AdventuresConfig.adventuresById.Values)
				{
					// Adventures with a blank unlockAchievement are skipped. The others get 1000
					// progress on that achievement.
					if (!string.IsNullOrWhiteSpace(adventureDefinition.unlockAchievement))
					{
						MetagameManager.instance.Player.AchievementManager.IncrementProgress(adventureDefinition.unlockAchievement, 1000);
					}
				}
				MetagameManager.instance.SaveGameManager.Save();
				MetagameManager.instance = null;
				AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("atlasGame"), false);
			},null);
			
			// The label shows the value from Start and is not refreshed after a click.
			tab.genericPanel.AddButton($"TOGGLE FOCUS MODE\n{AppleTVFocusModeUtils.useFocusModeNavigation}", button =>
				{
					bool curr = AppleTVFocusModeUtils.useFocusModeNavigation;
					{
						curr = !curr;
						// The new value is stored in UserSettings and also set on the static
						// field, so it applies at once.
						UserSettings.Set("useFocusModeNavigation",curr);
						AppleTVFocusModeUtils.useFocusModeNavigation = curr;
						Debug.Log(String.Format("CHANGED FOCUS MODE TO {0}",curr));
					}
				}
			,null);
			tab.genericPanel.AddButton("Unlock\nHeroes", button =>
				{
					foreach (var heroConfig in MetagameManager.instance.Player.HeroRosterManager.HeroRosterConfig.allOrdered)
					{
						if (!string.IsNullOrWhiteSpace(heroConfig.unlockAchievement))
						{

							MetagameManager.instance.Player.AchievementManager.IncrementProgress(heroConfig.unlockAchievement, 1000);
							// Each hero's unlock achievement gets Notify straight after its
							// progress increment.
							MetagameManager.instance.Player.AchievementManager.Notify(heroConfig.unlockAchievement);

						}
					}

					MetagameManager.instance.SaveGameManager.Save();
				}
			,null);
			tab.genericPanel.AddButton("Show\nUnlocks", button =>
				{
					// The unlock window opens only when the hero roster or the adventure manager
					// reports a new unlock.
					if (MetagameManager.instance.Player.HeroRosterManager.HasNewUnlock() ||
					MetagameManager.instance.Player.AdventureManager.HasNewUnlock())
					{
						FindObjectOfType<UIUnlockReward>().OpenWindow(false);
					}
				}
			,null);
			
			if (Application.platform == RuntimePlatform.OSXPlayer)
			{
				var configTab = panel.AddTab("CONFIG");
				configTab.genericPanel.AddButton("FULLSCREEN", button => { Screen.fullScreen = !Screen.fullScreen; });
				configTab.genericPanel.AddButton("RESOLUTION", button => { Screen.SetResolution(1024, 768, FullScreenMode.Windowed); });
			}
			
			var devTab = panel.AddTab("DEV");
			devTab.genericPanel.AddButton("TEST\nPROJECTILE", button =>
			{
				AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("projectileTestScene"), false);
			});
			devTab.genericPanel.AddButton("REQUEST\nREVIEW", button =>
			{
				// The null-conditional call skips the request when Utils is null.
				PlatformManager.Instance.Utils?.RequestReview();
			});
			devTab.genericPanel.AddButton("FORCE\nSAVE", button =>
			{
				MetagameManager.instance.SaveGameManager.Save();
			});
			devTab.genericPanel.AddButton("RELOAD\nSCENE", button =>
			{
				MetagameManager.instance = null;
				// Goes through TransitionSceneComponent, where the other reload buttons call
				// AssetBundleManager.LoadScene.
				TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("atlasGame"));
			});
		}
		

	    /// <summary>
	    /// Each call of the returned Func builds a new container. inRun selects which upgrade
	    /// levels are read and written.
	    /// </summary>
	    public static Func<GameObject> UpgradeCheatProvider(bool inRun)
	    {
	        return () =>
	        {
	            var container = DebugPanelHelper.Container();

	            // Dropdown index equals upgrade level, because the options are "0" to "5" in
	            // order.
	            var upgradeLevelChoices = new List<string>{"0","1","2","3","4","5",};
	            var upgradeCategories = new List<string>{"Mighty","Agility","Magic","Crafty","Party","World"};
	            var upgradeLevelDropdowns = new List<DebugPanelDataItemDropdown>();
	            // The loop index is the category index that UpgradeManager receives, and the bound
	            // of 6 matches upgradeCategories.
	            for (var upgradeCategoryIndex = 0; upgradeCategoryIndex < 6; upgradeCategoryIndex++)
	            {
	                string category = upgradeCategories[upgradeCategoryIndex];
	                var dropdown = DebugPanelHelper.Dropdown();
	                container.AddItem(dropdown);
	                dropdown.dropdown.options = upgradeLevelChoices;
	                dropdown.title.text = category;
	                int upgradeCategoryLevel = MetagameManager.instance.Player.UpgradeManager.CategoryLevel(upgradeCategoryIndex,inRun);
	                // Preselects the category's current level, which is the option at the same
	                // index.
	                dropdown.dropdown.SelectItem(upgradeCategoryLevel);
	                dropdown.layoutElement.minWidth = 60;
	                
	                
	                upgradeLevelDropdowns.Add(dropdown);
	            }

	            var button = DebugPanelHelper.Button(""); 
	            button.buttonText.text = "SET";
	            container.AddItem(button);
	            
	            button.button.onClick.AddListener(() =>
	            {
	                // Writes every category on SET, including ones the user did not change.
	                for (int upgradeCategoryIndex = 0; upgradeCategoryIndex < upgradeLevelDropdowns.Count; ++upgradeCategoryIndex)
	                {
	                    int newLevelValue = upgradeLevelDropdowns[upgradeCategoryIndex].dropdown.value;
	                    MetagameManager.instance.Player.UpgradeManager.SetCategoryLevel(upgradeCategoryIndex,newLevelValue,inRun);
	                }
						
	              
	            });

	            return container.gameObject;
	        };
	    }
	}
}
