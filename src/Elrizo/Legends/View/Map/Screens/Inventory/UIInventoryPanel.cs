/*
 * Mirrors the metagame inventory as a grid of item views split between a main node and an extra
 * column, and registers itself as a UI window. Initialize builds one view per inventory slot,
 * fills them in order and shows the extra column only when more than half the slots are used.
 * Refresh starts one coroutine at a time; it walks the views alongside the inventory list,
 * animating removals by shifting later views down, quantity changes in place and new items at the
 * end. Delays and effects come from a config asset, and focus-navigation builds restore a
 * selection after a removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.View.Map.Screens.Inventory
{
	public class UIInventoryPanel : MonoSingleton<UIInventoryPanel>, IUIWindow
	{
		public Transform content;
		public Transform extraContent;
		public UIInventoryItem itemPrefab;
		public Transform itemsNode;
		[NonSerialized] public List<UIInventoryItem> items;
		public GameObject useInfoActive;
		public GameObject inventoryBlockPanel;
		public UIInventoryRefreshRequestConfig defaultRefreshRequestConfig;
		public UIInventoryLootPanel lootPanel;
		/// <summary>
		/// Set for the whole run of RefreshCorroutine; Refresh drops any request that arrives
		/// meanwhile instead of queuing it.
		/// </summary>
		[NonSerialized] public bool processingRefreshRequest;
		[NonSerialized] public UIInventoryItem lastSelectedItem;
		
		private bool _isInteractable;
		public GameObject firstSelected;
		
		private void Start()
		{
		}

		protected override void OnAwake()
		{
			// Hides the template so only clones show; SetInMapPanel then marks every child view,
			// inactive ones included, as not in the store.
			itemPrefab.gameObject.SetActive(false);
			SetInMapPanel();

			// The third argument is true only when the scene has no AdventureMetagameManager.
			MonoSingleton<UIManager>.Instance.RegisterWindow("map_inventory", this, Object.FindObjectOfType<AdventureMetagame.AdventureMetagameManager>() == null, false);
		}
		
		public void Initialize()
		{
			items = new List<UIInventoryItem>();
			IInventoryManager ce = MetagameManager.instance.InventoryManager;
				
			for (int i = 0; i < ce.InventorySize; ++i)
			{
				// Example: 8 slots put views 0 to 3 under itemsNode and 4 to 7 under extraContent,
				// all empty; with 7 slots, 3 go to the main node and 4 to the extra column.
				if (i < ce.InventorySize / 2)
				{
					// Create this item
					UIInventoryItem item = Instantiate(itemPrefab, itemsNode);
					item.gameObject.SetActive(true);
					item.SetItem(null);
					items.Add(item);
				}
				else
				{
					UIInventoryItem item = Instantiate(itemPrefab, extraContent);
					item.gameObject.SetActive(true);
					item.SetItem(null);
					items.Add(item);
				}
			}

			// Set items
			for (int i = 0; i < ce.InventorySize && i < MetagameManager.instance.InventoryManager.Inventory.Count; ++i)
			{
				// Fills views in inventory order, stopping at whichever of slot count or item
				// count is smaller.
				ItemInstance itemInstance = MetagameManager.instance.InventoryManager.Inventory[i];
				
				items[i].SetItem(itemInstance);
			}
			
			// Example: with 8 slots the extra column shows at 5 or more items, placed at x = -40.
			if (ce.Inventory.Count > ce.InventorySize / 2)
			{
				extraContent.gameObject.SetActive(true);
				extraContent.GetComponent<RectTransform>().anchoredPosition = extraContent.GetComponent<RectTransform>().anchoredPosition.WithX(-40);
			}
			else
			{
				extraContent.gameObject.SetActive(false);
			}
		}

		public void Update()
		{
		    if (items != null)
		    {
		        int len = items.Count;
		        int actualLen = MetagameManager.instance.InventoryManager.InventorySize;
		    }
		}

		public void Refresh(UIInventoryRefreshRequest request)
		{
			if (processingRefreshRequest)
			{
				return;
			}

			// The default is written into the request object itself before the coroutine starts.
			if (request.config == null)
			{
				request.config = defaultRefreshRequestConfig;
			}

			StartCoroutine(RefreshCorroutine(request));
		}
		
		public IEnumerator RefreshCorroutine(UIInventoryRefreshRequest request)
		{
			processingRefreshRequest = true;
			var inventoryManager = MetagameManager.instance.InventoryManager;
			int existing = inventoryManager.Inventory.Count;

			// The extra column slides to x = -40 over 0.3 s, and the wait lets it arrive before
			// any item animates into it.
			if (existing > inventoryManager.InventorySize / 2 && !extraContent.gameObject.activeSelf)
			{
				extraContent.gameObject.SetActive(true);
				extraContent.GetComponent<RectTransform>().DOAnchorPosX(-40f, 0.3f);
				yield return new WaitForSeconds(0.3f);
			}

			GameObject deletedObject = null;
			int lastSelectedIdx = -1;
			// Records the old selection index before views shift; stays -1 if lastSelectedItem is
			// not in the list.
			if (AppleTVFocusModeUtils.useFocusModeNavigation)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i] == lastSelectedItem)
					{
						lastSelectedIdx = i;
						break;
					}
				}
			}
			
			int logicIndex = 0;
			int visualIndex = 0;
			// items[0] is read without a bounds check, so Initialize must have run with at least
			// one slot.
			UIInventoryItem visualItem = items[visualIndex];
			// The walk ends at the first empty view or the end of the list; Initialize and
			// MoveItemsDown keep filled views packed at the front.
			while (visualItem != null && visualItem.itemInstance != null)
			{
				// logicIndex advances only on a match, so after a deletion the same inventory
				// entry is compared with the view shifted into this slot.
				ItemInstance logicItem = logicIndex < existing && logicIndex < inventoryManager.Inventory.Count ? inventoryManager.Inventory[logicIndex] : null;
				
				// Logic and visual are different. That item got deleted
				if (logicItem == null || logicItem != visualItem.itemInstance)
				{
					// Play vfx
					if (request.config.RemoveFX != null)
					{
						UIInventoryItemAnimPlayer.ExecuteIfPossible(MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(request.config.RemoveFX, visualItem.GetComponent<RectTransform>()), visualItem);
					}
					
					// Wait a little bit before moving
					yield return new WaitForSeconds(request.config.deleteBeforeMoveDelay);

					// Only the last deleted view is kept; it serves as the flag for reselection
					// below.
					deletedObject = visualItem.gameObject;
					
					// Move items down
					MoveItemsDown(visualIndex);

					// Wait a little bit after moving
					yield return new WaitForSeconds(request.config.deleteAfterMoveDelay);
				}
				// Logic and visual are the same
				else
				{
					// The quantity increased
					if (logicItem.quantity > visualItem.oldQuantityValue)
					{
						// Play vfx
						if (request.config.ChangeUpFX != null)
						{
							UIInventoryItemAnimPlayer.ExecuteIfPossible(MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(request.config.ChangeUpFX, visualItem.GetComponent<RectTransform>()), visualItem);
						}

						// Refresh quantity
						visualItem.RefreshQuantity();
						
						// Wait a little bit 
						yield return new WaitForSeconds(request.config.changeDelay);
					}
					// The quantity decreased
					else if (logicItem.quantity < visualItem.oldQuantityValue)
					{
						// Play vfx
						if (request.config.ChangeDownFX != null)
						{
							UIInventoryItemAnimPlayer.ExecuteIfPossible(MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(request.config.ChangeDownFX, visualItem.GetComponent<RectTransform>()), visualItem);
						}
						
						// Refresh quantity
						visualItem.RefreshQuantity();
						
						// Wait a little bit 
						yield return new WaitForSeconds(request.config.changeDelay);
					}

					logicIndex++;
					visualIndex++;
					visualItem = visualIndex < items.Count ? items[visualIndex] : null;
				}
			}

			// Entries past the matched prefix are new; they fill the next empty views in order,
			// each with AddFX and addDelay.
			for (int i = logicIndex; i < existing; i++)
			{
				if (i < inventoryManager.Inventory.Count)
				{
					ItemInstance itemInstance = inventoryManager.Inventory[i];
			
					// Set item
					var itemView = items[visualIndex];
					itemView.SetItem(itemInstance);

					visualIndex++;
			
					// Play vfx
					if (request.config.AddFX != null)
					{
						UIInventoryItemAnimPlayer.ExecuteIfPossible(MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(request.config.AddFX, itemView.GetComponent<RectTransform>()), visualItem);
					}
				
					// Wait a little bit
					yield return new WaitForSeconds(request.config.addDelay);
				}
			}

			// At half the slots or fewer, the extra column slides back to x = -134 and deactivates
			// when the slide ends; this slide is not awaited.
			if (existing <= inventoryManager.InventorySize / 2 && extraContent.gameObject.activeSelf)
			{
				extraContent.GetComponent<RectTransform>().DOAnchorPosX(-134f, 0.3f).OnComplete(() =>
				{
					extraContent.gameObject.SetActive(false);
				});
			}

			// Runs only after a deletion left nothing selected: it searches backward from the old
			// selection index for the nearest filled view and selects its Holder child.
			if (AppleTVFocusModeUtils.useFocusModeNavigation && deletedObject != null && EventSystem.current.currentSelectedGameObject == null)
			{
				bool selected = false;
				for (int i = lastSelectedIdx; i >= 0; i--)
				{
					UIInventoryItem item = items[i];
					if (item.itemInstance != null)
					{
						item.transform.Find("Holder").GetComponent<Selectable>().Select();
						selected = true;
						break;
					}
				}
				
				// No previous item could be selected
				if (!selected)
				{
					// Also reached when lastSelectedIdx is -1, since the loop then never runs.
					Object.FindObjectOfType<UINavController>()?.SelectDefaultObject();
				}
			}
			
			// Cleared only at the very end, after every wait, so overlapping requests stay blocked
			// for the full animation.
			processingRefreshRequest = false;
		}

		private void MoveItemsDown(int visualIndex)
		{
			// Copies each next view into the current one, stopping right after copying an empty
			// view; the last view is cleared. Example: X, B, C, empty removing at 0 gives B, C,
			// empty, empty.
			for (int i = visualIndex; i < items.Count; i++)
			{
				UIInventoryItem item = items[i];
				int nextIndex = i + 1;
				if (nextIndex < items.Count)
				{
					UIInventoryItem toDuplicate = items[nextIndex];
					item.OverrideWith(toDuplicate);
					
					// Items does not exist, finish
					if (toDuplicate.itemInstance == null)
					{
						return;
					}
				}
				else
				{
					item.SetItem(null);
				}
			}
		}

		public void SetInStorePanel()
		{
			// Flags every child view, inactive ones included, as being in the store; SetInMapPanel
			// clears the same flag.
			foreach (UIInventoryItem uiInventoryItem in transform.GetComponentsInChildren<UIInventoryItem>(true))
			{
				uiInventoryItem.inStore = true;
			}
		}

		public void SetInMapPanel()
		{
			foreach (UIInventoryItem uiInventoryItem in transform.GetComponentsInChildren<UIInventoryItem>(true))
			{
				uiInventoryItem.inStore = false;
			}
		}

		public void OpenWindow(bool justOpenThisWindow = false)
		{
			// Passing true shows the panel without notifying the UI manager.
			if (!justOpenThisWindow)
			{
				MonoSingleton<UIManager>.Instance.OnShowWindow(this);
			}

			OpenPanel();
		}

		private void OpenPanel()
		{
			content.gameObject.SetActive(true);
		}

		public void CloseWindow(bool justCloseThisWindow = false)
		{
			if (!justCloseThisWindow)
			{
				MonoSingleton<UIManager>.Instance.OnHideWindow(this);
			}

			ClosePanel();
		}

		private void ClosePanel()
		{
			content.gameObject.SetActive(false);
		}

		public bool IsWindowOpen()
		{
			return content.gameObject.activeSelf;
		}

		/// <summary>
		/// Unlike DarknessBar, setting this only stores the flag and does not touch raycasting.
		/// </summary>
		public bool IsInteractable
		{
			get => _isInteractable;
			set => _isInteractable = value;
		}
		
		public GameObject FirstSelected
		{
			get => firstSelected;
			set => firstSelected = value;
		}
	}
}
