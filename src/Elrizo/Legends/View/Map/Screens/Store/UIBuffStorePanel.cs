/*
 * Shows a store panel with one purchasable row per hero, built from a BuffStoreModelAdapter. Awake
 * hides the panel and registers it with the UIManager as "map_buff_store", along with lists of
 * other windows to adjust when it shows or hides. SetupStorePanel must run before the panel is
 * used, because it keeps the completion callback and creates the rows that UpdateButtonsNavigation
 * links with explicit up and down navigation. OpenWindow plays a scale-in tween and a sound.
 * CloseWindow destroys the rows, returns the inventory to map mode and invokes the callback.
 * LateUpdate hides the tooltip when a click lands outside it.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using Elrizo.Legends.View.AdventureMetagame;
using Elrizo.Legends.View.Map.Screens.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Store
{
    public class UIBuffStorePanel : MonoBehaviour, IUIWindow, ICancelHandler
    {
        public TextMeshProUGUI title;
        public UIBuffStoreItem itemPrefab;
        public Transform itemsNode;
        public UIInventoryPanel uiInventory;

        private List<UIBuffStoreItem> items;
        
        public Transform content;
        
        private Action onCompleteAction;
        public Canvas rootCanvas;

        private bool _isInteractable;
        public GameObject firstSelected;

        public TooltipContent tooltip;

        private void Awake()
        {
            // IsWindowOpen reads content's active state, so hiding it here makes the window start
            // closed; the prefab is only a template, and SetData activates each clone.
            content.gameObject.SetActive(false);
            itemPrefab.gameObject.SetActive(false);

            UIManager uiManager = MonoSingleton<UIManager>.Instance;

            UIManager.WindowsVisibilityMatrix canvasShowAndHideWindowVisibilityMatrix = new UIManager.WindowsVisibilityMatrix();
            // Entries are keyed by registered window names; onShowWindow applies when this window
            // shows and onHideWindow when it hides.
            canvasShowAndHideWindowVisibilityMatrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(true, true)),
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, false))
            };
            canvasShowAndHideWindowVisibilityMatrix.onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, true)),
            };

            // With an AdventureMetagameManager in the scene, the show list stays the same, but the
            // hide list also covers map_inventory and passes (false, false) for both windows.
            if (FindObjectOfType<AdventureMetagameManager>() != null)
            {
                canvasShowAndHideWindowVisibilityMatrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
                {
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(true, true)),
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, false))
                };
                canvasShowAndHideWindowVisibilityMatrix.onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
                {
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(false, false)),
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(false, false))
                };
            }
                
            uiManager.RegisterWindow (
                "map_buff_store", this, false, true, canvasShowAndHideWindowVisibilityMatrix);
        }

        void Start()
        {
        }

        public void SetData(BuffStoreModelAdapter adapter)
        {
            title.SetLocalizableText(LocalizationHelper.StatStoreTitleKey(adapter.Attribute));
            
            // This replaces the list without destroying rows from an earlier call; only
            // HideStorePanel removes them.
            items = new List<UIBuffStoreItem>();
            for (int heroIndex = 0; heroIndex < adapter.HeroCount; heroIndex++)
            {
                var item = (UIBuffStoreItem)Instantiate(itemPrefab, itemsNode);
                item.gameObject.SetActive(true);
                
                item.SetItem(adapter, heroIndex);
                items.Add(item);
                // Sibling order matches list order, so up and down navigation by list index
                // follows the on-screen order.
                item.transform.SetSiblingIndex(heroIndex);

                item.transform.FindDeepChild("Background");
            }
            
            UpdateButtonsNavigation();
        }
        
        /// <summary>
        /// Buy states are refreshed first, so the active and interactable checks below read the
        /// updated buttons.
        /// </summary>
        public void UpdateButtonsNavigation()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i]?.UpdateBuyButtonState();
            }
            
            for (int index = 0; index < items.Count; index++)
            {
                var item = items[index];
                // Example with three rows where row 1 is not interactable: row 0's down target
                // tries index 1, skips it and returns row 2. Row 2's down target is index 3, which
                // is out of range and gives FirstSelected. Row 0's up target is also
                // FirstSelected.
                GetEnabledButtonForItem(item).navigation = new Navigation
                {
                    mode = Navigation.Mode.Explicit,
                    selectOnLeft = null,
                    selectOnRight = null,
                    selectOnUp = GetEnabledButtonForIndex(index - 1, true),
                    selectOnDown = GetEnabledButtonForIndex(index + 1, false),
                };
            }

            // firstSelected must be assigned and carry a Button. Its up target is the last
            // interactable row, searching upward. With no rows, index -1 makes it point to itself.
            FirstSelected.GetComponent<Button>().navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                selectOnLeft = null,
                selectOnRight = null,
                selectOnUp = GetEnabledButtonForIndex(items.Count - 1, true),
                selectOnDown = null,
            };
        }

        /// <summary>
        /// Picks the buy button when its GameObject is locally active; otherwise it expects a
        /// Button on maxedOutMessage.
        /// </summary>
        private Button GetEnabledButtonForItem(UIBuffStoreItem item)
        {
            if(item.buyButton.gameObject.activeSelf) return item.buyButton;
            
            return item.maxedOutMessage.GetComponent<Button>();
        }

        /// <summary>
        /// Recurses in the isUp direction past non-interactable buttons until it finds an
        /// interactable one or leaves the list, which falls back to FirstSelected. The depth is
        /// bounded by the row count.
        /// </summary>
        private Selectable GetEnabledButtonForIndex(int index, bool isUp)
        {
            if (index < 0 || index >= items.Count)
            {
                return FirstSelected?.GetComponent<Selectable>();
            }
            
            var item = items[index];
            var checkButton = GetEnabledButtonForItem(item);

            if (checkButton.interactable) return checkButton;

            var checkIndex = isUp ? index - 1 : index + 1;
            return GetEnabledButtonForIndex(checkIndex, isUp);
        }

        /// <summary>
        /// Each call overwrites the stored callback. The callback is not cleared after it is
        /// invoked, so every later close calls it again until it is replaced.
        /// </summary>
        public void SetupStorePanel(BuffStoreModelAdapter adapter, Action onCompleteAction)
        {
            this.onCompleteAction = onCompleteAction;
            
            SetData(adapter);
        }

        private void ShowStorePanel()
        { 
            uiInventory.SetInStorePanel();
            
            // The panel starts at 80% scale and eases to full size over 0.3 seconds.
            content.localScale = new Vector3(0.8f, 0.8f, 1f);
            content.gameObject.SetActive(true);
            content.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCubic);
            
            MasterAudio.PlaySound("krl_sfx_mapGeneric_openWoodPanel");
        }
        
        private void HideStorePanel()
        {
            // Passing false returns only active rows, so inactive objects under itemsNode are left
            // in place. Destroy takes effect at the end of the frame.
            foreach (var child in itemsNode.GetComponentsInChildren<UIBuffStoreItem>(false))
            {
                Destroy(child.gameObject);
            }
            
            uiInventory.SetInMapPanel();
            content.gameObject.SetActive(false);

            onCompleteAction?.Invoke();
        }
        
        
        #region IUIWindow
        
        /// <summary>
        /// Passing true skips the UIManager notification, so only this panel is shown.
        /// </summary>
        public void OpenWindow(bool justOpenThisWindow = false)
        {
            ShowStorePanel();

            if (!justOpenThisWindow)
            {
                // Send event to UIManager
                MonoSingleton<UIManager>.Instance.OnShowWindow(this);
            }
        }
        
		/// <summary>
		/// Unlike OpenWindow, this notifies the UIManager before the panel changes, then hides the
		/// panel.
		/// </summary>
		public void CloseWindow(bool justCloseThisWindow = false)
        {
            if (!justCloseThisWindow)
            {
                // Send event to UIManager
                MonoSingleton<UIManager>.Instance.OnHideWindow(this);
            }
            
            HideStorePanel();
        }
        
        public bool IsWindowOpen()
        {
            return content.gameObject.activeSelf;
        }
        
        /// <summary>
        /// The setter toggles a GraphicRaycaster on this object if one exists and stores the flag
        /// either way. The getter returns only the stored flag.
        /// </summary>
        public bool IsInteractable{
			set{
				GraphicRaycaster raycaster = GetComponent<GraphicRaycaster>();
				if(raycaster != null){
					raycaster.enabled = value;
					_isInteractable = value;
				}else{
					_isInteractable = value;
				}
			}
			get{
				return _isInteractable;
			}
		}
        
        public GameObject FirstSelected
        {	
            get
            {
                return firstSelected;
            }

            set
            {
                firstSelected = value;
            }
        }
        
        #endregion


        #region ICancelHandler

        /// <summary>
        /// Cancel input always closes the window with the full UIManager notification.
        /// </summary>
        public void OnCancel(BaseEventData eventData)
        {
            CloseWindow();
        }
        
        #endregion


        /// <summary>
        /// Runs every frame but acts only on the frame the left mouse button is pressed. It
        /// hit-tests the tooltip rect with the UIManager's uiCamera when that singleton is valid
        /// and with Camera.main otherwise, and hides the tooltip for any press outside it.
        /// </summary>
        private void LateUpdate()
        {
            var ev = EventSystem.current.currentInputModule.input;
            if (!ev.GetMouseButtonDown(0)) return;
            
            var rect = tooltip.transform.GetComponent<RectTransform>();
            var uiCamera = MonoSingleton<UIManager>.IsInstanceValid ? MonoSingleton<UIManager>.Instance.uiCamera : Camera.main;
            var isClickOverTooltip = RectTransformUtility.RectangleContainsScreenPoint(rect, ev.mousePosition, uiCamera);
            if (!isClickOverTooltip)
            {
                tooltip.gameObject.SetActive(false);
            }
        }
    }
}
