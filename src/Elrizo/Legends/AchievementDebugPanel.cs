/*
 * Adds an Achievements tab to the debug panel at startup. On it a tester picks an achievement id
 * and adds one to its progress, resets it, or fills it, all through the player's achievement
 * manager, with a label that keeps showing the current value. When a UIAchievements screen is in
 * the scene, its items can be turned into click toggles: IterateToggle attaches one listener per
 * item, tracked in toggleItems, and each click runs IteractClick, which flips completion and
 * schedules IterateToggle again. When the platform achievement service is present, extra buttons
 * call that service directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Achievements;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.View.Metagame.Screens.Achievements;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elrizo.Legends
{
	public class AchievementDebugPanel : MonoBehaviour
	{
		/// <summary>
		/// Stays null when PlatformManager has no valid instance, and then the CLOUD buttons are
		/// not added.
		/// </summary>
		private IServiceAchievements achSrv;
		
		void Start()
		{
			if (PlatformManager.IsInstanceValid)
			{
				achSrv = (IServiceAchievements) PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
			}
			
			DebugPanelController panel = DebugPanelController.GetDebugPanel();
			if (panel == null) return;

			var achTab = panel.AddTab("Achievements");
			achTab.AddToggableCustomView("Modify", () =>
			{
				DebugPanelItemContainer container = DebugPanelHelper.Container();

				var dropdown = DebugPanelHelper.Dropdown();
				container.AddItem(dropdown);

				// The dropdown options are this same list in the same order, so dropdown.value
				// indexes ids directly: picking the third option gives value 2, which reads
				// ids[2].
				var ids = MetagameManager.instance.Player.AchievementManager.AchievementDefinitionConfig.achievements.Select(definition => definition.id).ToList();
				dropdown.dropdown.options = ids;
				dropdown.title.text = "Id";
				// The first id is preselected, so value starts at 0.
				dropdown.dropdown.SelectItem(0);
				
				var buttonIncrement = DebugPanelHelper.Button(null);
				buttonIncrement.title.text = "";
				buttonIncrement.buttonText.text = "+";
				container.AddItem(buttonIncrement);
				buttonIncrement.button.onClick.AddListener(() =>
				{
					string id = ids[dropdown.dropdown.value];
					MetagameManager.instance.Player.AchievementManager.IncrementProgress(id,1);
				});
				
				var buttonReset = DebugPanelHelper.Button(null);
				buttonReset.title.text = "";
				buttonReset.buttonText.text = "0";
				container.AddItem(buttonReset);
				buttonReset.button.onClick.AddListener(() =>
				{
					string id = ids[dropdown.dropdown.value];
					AchievementInstance achievement = MetagameManager.instance.Player.AchievementManager.GetAchievementInstance(id);
					// Status and counters are cleared on the instance itself, and then a
					// zero-amount IncrementProgress passes the achievement through the manager.
					// IteractClick uses the same sequence.
					achievement.status = AchievementStateStatus.Uncompleted;
					achievement.ClearCurrents();
					MetagameManager.instance.Player.AchievementManager.IncrementProgress(id,0);
				});
				
				var buttonComplete = DebugPanelHelper.Button(null);
				buttonComplete.title.text = "";
				buttonComplete.buttonText.text = "++";
				container.AddItem(buttonComplete);
				buttonComplete.button.onClick.AddListener(() =>
				{
					string id = ids[dropdown.dropdown.value];
					AchievementInstance achievement = MetagameManager.instance.Player.AchievementManager.GetAchievementInstance(id);
					// Calls the overload that takes a counter index and adds 99999 to every entry
					// of currents.
					for (int idx = 0; idx < achievement.currents.Length; ++idx)
					{
						MetagameManager.instance.Player.AchievementManager.IncrementProgress(id,idx,99999);
					}
				});

				var labelCounter = DebugPanelHelper.LabelTMP();
				container.AddItem(labelCounter);

				// Runs through the container's updateAction, so the label follows whichever id is
				// selected at that moment.
				container.updateAction = (container) =>
				{
					string id = ids[dropdown.dropdown.value];
					labelCounter.text.text = MetagameManager.instance.Player.AchievementManager.GetCurrent(id).ToString();
				};

				return container.gameObject;
			});

			// Looked up only once, in Start. If the screen is not in the scene at that point, the
			// Show Hidden and Make Toggable buttons are not added.
			this.uiAchievements = FindObjectOfType<UIAchievements>();

			if (this.uiAchievements != null)
			{
				achTab.genericPanel.AddButton("Show\nHidden", button => uiAchievements.ShowHidden());
				achTab.genericPanel.AddButton("Make\nToggable", button => StartCoroutine(IterateToggle()));
			}

			if (achSrv != null)
			{
				achTab.genericPanel.AddButton("CLOUD: DELETE ALL", button =>
				{
					Debug.Log("CLOUD ACH: resetting all achievements");
					achSrv.ResetAchievements();
				});
				achTab.genericPanel.AddButton("CLOUD: GET 1ST ACH", button =>{
					string achId = "adventure_completed_tutorial";
					Debug.Log("CLOUD ACH: getting achievement "+achId);
					achSrv.UnlockAchievement(achId);
				});
				achTab.genericPanel.AddButton("CLOUD: SHOW NATIVE DIALOG", button =>
				{
					Debug.Log("CLOUD ACH: showing native dialog");
					achSrv.ShowAchievementsNative();
				});
				achTab.genericPanel.AddButton("CLOUD: CACHE ACHS", button =>
				{
					// The request argument is not read. Once caching completes, each cached id is
					// logged.
					void OnComplete(IRequest request)
					{
						foreach (string achId in achSrv.ListCachedAchievements())
						{
							Debug.Log("  has ach: "+achId);
						}
					}

					achSrv.CacheAchievements(OnComplete);
				});
			}
		}

		private UIAchievements uiAchievements;
		/// <summary>
		/// Holds the items that already have a toggle listener. HashSet.Add returns false for an
		/// item already in the set, so no item gets a second listener.
		/// </summary>
		private readonly HashSet<UIAchievementItem> toggleItems = new HashSet<UIAchievementItem>();

		/// <summary>
		/// A completed achievement becomes uncompleted with cleared counters. Any other achievement
		/// gets counters equal to its totals. Both paths end with a zero-amount IncrementProgress.
		/// </summary>
		private void IteractClick(UIAchievementItem achievementItem)
		{
			var achievement = achievementItem.instance;

			bool wasCompleted = achievement.IsCompleted();
			string id = achievement.achievementDefinition.id;

			if (wasCompleted)
			{
				achievement.status = AchievementStateStatus.Uncompleted;
				achievement.ClearCurrents();
				MetagameManager.instance.Player.AchievementManager.IncrementProgress(id, 0);
			}
			else
			{
				// ToArray makes a new array, so later writes to currents do not change the
				// definition's totals.
				achievement.currents = achievement.achievementDefinition.totals.ToArray();
				MetagameManager.instance.Player.AchievementManager.IncrementProgress(id, 0);
			}
			
			Debug.Log("ClickedON: " + id);
			// Re-adds listeners after each click, only to items that do not have one yet.
			StartCoroutine(IterateToggle());
		}

		private IEnumerator IterateToggle()
		{
			// The scan runs on the next frame, not in the same call.
			yield return null;
			
			var achievementItems = uiAchievements.GetComponentsInChildren<UIAchievementItem>();
			for (var index = 0; index < achievementItems.Length; index++)
			{
				var achievementItem = achievementItems[index];
				// An item that is already in toggleItems is skipped.
				if (!toggleItems.Add(achievementItem)) continue;
				// achievementItem is declared inside the loop, so each lambda captures its own
				// item.
				achievementItem.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => IteractClick(achievementItem));
			}

		}
	}
}
