/*
 * Runs the map store window. It registers with UIManager under "map_item_store", fills four fixed
 * slots from a store content provider, and animates the panel in and out. Every frame it keeps
 * each slot's buy button in step with stock, loot and inventory room. SetData indexes the slots
 * that Initialize creates, so Initialize must run before SetupStorePanel, and OpenWindow follows.
 * BuyItem moves one unit into the inventory and charges the guild's loot. CloseWindow hides the
 * panel, runs the completion callback and removes the debug tab.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.AdventureMetagame;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Store
{
    public class UIStorePanel : MonoBehaviour, IUIWindow, ICancelHandler
    {
        public UIStoreItem itemPrefab;
        public Transform itemsNode;
        public UIInventoryPanel uiInventory;
        
        /// <summary>
        /// The four slot views created by Initialize. This is null until then, so SetData and
        /// ShowStorePanel depend on Initialize having run.
        /// </summary>
        private List<UIStoreItem> items;

        public Transform content;

        private StoreContent storeContent;
        
        /// <summary>
        /// Callback supplied by SetupStorePanel. It runs on every hide and is not cleared
        /// afterwards.
        /// </summary>
        private Action onCompleteAction;

        public UIInventoryRefreshRequestConfig buyRefreshRequestConfig;

        [SerializeField] private GameObject spendMoneyFX;

        private IStoreContentProvider contentProvider;

        /// <summary>
        /// Loot cost of the paid reroll in the debug tab. A negative value keeps that button
        /// disabled.
        /// </summary>
        private int reRollPrice;

        public RectTransform storePanel;
        public RectTransform title;

        public TooltipContent tooltip;

        private void Awake()
        {
            // The window starts closed. IsWindowOpen reads this object's active flag, so
            // LateUpdate does nothing until OpenWindow.
            content.gameObject.SetActive(false);
            
            UIManager uiManager = UIManager.Instance;
            
            UIManager.WindowsVisibilityMatrix matrix = new UIManager.WindowsVisibilityMatrix();
            matrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(true, true)),
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, false))
            };
            matrix.onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
            {
                new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, true))
            };

            // When an AdventureMetagameManager exists in the scene, the show list is rebuilt with
            // the same two entries. Only the hide list differs: it carries definitions for both
            // the inventory and the heroes bar instead of the heroes bar alone.
            if (FindObjectOfType<AdventureMetagameManager>() != null)
            {
                matrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
                {
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(true, true)),
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, false))
                };
                
                matrix.onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
                {
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(false, false)),
                    new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(false, false))
                };
            }
            
            uiManager.RegisterWindow("map_item_store", this, visibilityMatrix:matrix);
        }

        private void Start()
        {
            // Only the clones made by Initialize are meant to show. They are re-activated there
            // because Instantiate copies the prefab's inactive state.
            itemPrefab.gameObject.SetActive(false);
        }

        public void Initialize()
        {
            items = new List<UIStoreItem>();
            
            // Four slots match the four indices SetData reads. SetSiblingIndex(i) keeps slot i at
            // position i in the layout.
            for (int i = 0; i < 4; i++)
            {
                UIStoreItem item = Instantiate(itemPrefab, itemsNode);
                item.gameObject.SetActive(true);
                item.SetItem(null);
                items.Add(item);
                item.transform.SetSiblingIndex(i);
            }
        }

        public void SetData(StoreContent content)
        {            
            storeContent = content;
            
            for (int i = 0; i < 4; i++)
            {
                // Index i maps straight to slot i. When the lookup yields null, the slot is
                // flagged empty and cleared, and LateUpdate then skips it.
                StoreContent.StoreItem item = content.content.GetValueOrDefault(i);
                UIStoreItem storeItem = items[i];
                storeItem.SetAsEmpty(item == null);
                storeItem.SetItem(item);
            }
        }

        public void SetupStorePanel(IStoreContentProvider contentProvider, int reRollPrice, Action onCompleteAction)
        {
            this.onCompleteAction = onCompleteAction;
            this.contentProvider = contentProvider;
            this.reRollPrice = reRollPrice;
            // Content loads at once from the provider, so the slots are filled before OpenWindow
            // animates them. The provider is kept for the debug-tab rerolls.
            SetData(contentProvider.GetContent());
        }
        private void ShowStorePanel()
        {
            uiInventory.SetInStorePanel();
            
            // Pop-in: the content starts at 90% scale and eases back to full size over 0.3s.
            content.localScale = new Vector3(0.9f,0.9f,1f);
            content.gameObject.SetActive(true);
            content.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            
            // Targets are read before the offset is applied. Example: a panel 400 wide at x 0
            // starts at -200 and slides back to 0 over 0.7s after a 0.1s delay. The title likewise
            // starts half its height higher.
            float storePanelTargetX = storePanel.anchoredPosition.x;
            storePanel.anchoredPosition = new Vector2(storePanel.anchoredPosition.x - storePanel.sizeDelta.x/2, storePanel.anchoredPosition.y);
            storePanel.DOAnchorPosX(storePanelTargetX, 0.7f).SetEase(Ease.OutBack).SetDelay(0.1f);
            
            float titleTargetY = title.anchoredPosition.y;
            title.anchoredPosition = new Vector2(title.anchoredPosition.x, title.anchoredPosition.y+title.sizeDelta.y/2);
            title.DOAnchorPosY(titleTargetY, 0.45f).SetEase(Ease.OutBack).SetDelay(0.15f);
            
            // Slots pop in one after another. With four slots the delays are 0.3, 0.4, 0.5 and 0.6
            // seconds.
            float delay = 0.3f;

            items.ForEach(item =>
            {
                item.transform.localScale = new Vector3(0.7f,0.7f,1f);
                item.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(delay);
                delay += 0.1f;
            });
            
            MasterAudio.PlaySound("krl_sfx_mapGeneric_openWoodPanel");
        }
        
        private void HideStorePanel()
        {
            // Completing the slide tweens snaps both rects to their end positions. The next
            // ShowStorePanel then reads the real resting position as its target, not a
            // mid-animation value.
            storePanel.DOComplete();
            title.DOComplete();
            
            uiInventory.SetInMapPanel();
            content.gameObject.SetActive(false);
            
            // Runs on every close, including closes triggered by the Cancel event.
            onCompleteAction?.Invoke();
        }

        /// <summary>
        /// Buys one unit when the inventory has room for the item and stock is above zero.
        /// Affordability is not checked here. Instead, LateUpdate makes the buy button
        /// non-interactable when loot is below the price.
        /// </summary>
        public void BuyItem(UIStoreItem uIStoreItem)
        {
            string itemId = uIStoreItem.itemInstance.item.id;
            
            if (MetagameManager.instance.InventoryManager.HasRoom(itemId) && uIStoreItem.itemInstance.quantity > 0)
            {
                MasterAudio.PlaySound("krl_sfx_mapGeneric_loot");
                MasterAudio.PlaySound("krl_sfx_mapGeneric_storePurchase_op1_v1");
                
                MetagameManager.instance.InventoryManager.AddItem(itemId);
                
                uiInventory.Update();
                uIStoreItem.itemInstance.Consume();

                // Loot is charged by adding the negated price, so a price of 50 becomes
                // AddLoot(-50).
                MetagameManager.instance.GuildManager.AddLoot(-uIStoreItem.itemInstance.price);
                UIInventoryPanel.Instance.Refresh(new UIInventoryRefreshRequest() { config = buyRefreshRequestConfig });
            
                ParticlesManager.Instance.SpawnUIParticle(spendMoneyFX, uIStoreItem.buyButton.GetComponent<RectTransform>());

                MetagameManager.instance.MorgueManager.ReportItemBought(uIStoreItem.itemInstance.item);
            }
        }

        /// <summary>
        /// Returns the first inventory item view under the given panel whose definition id equals
        /// itemId, or null if none matches. GetComponentsInChildren without arguments skips
        /// inactive objects, and views lacking an instance or definition are passed over.
        /// </summary>
        public UIInventoryItem GetTargetInventoryItem(UIInventoryPanel uiInventory, string itemId)
        {
            UIInventoryItem[] items = uiInventory.GetComponentsInChildren<UIInventoryItem>();
            
            foreach (var item in items)
            {
                if (item != null && item.itemInstance != null && item.itemInstance.itemDefinition != null )
                {
                    if (item.itemInstance.itemDefinition.id == itemId)
                    {
                        return item;
                    }
                }
            }

            return null;
        }


        public void LateUpdate()
        { 
            // Runs after all Update calls each frame, and only while the window is open.
            if(!IsWindowOpen()) return;

            // Slots are re-evaluated every frame, so loot, stock and room changes made anywhere
            // show up at once.
            UIStoreItem[] storeItems = GetComponentsInChildren<UIStoreItem>();
            int count = storeItems.Length;
            
            for (int o = 0; o < count; o++)
            {
                bool showButton = true;
                    
                UIStoreItem storeItem = storeItems[o];
                // For a filled slot, the component's own enabled flag holds the running result, so
                // toggling it also switches that component's Unity callbacks. It ends true only
                // with stock above zero, loot at least the price and room in the inventory.
                // Example: stock 2, price 30 and loot 20 leave it false, so the button goes
                // non-interactable and SetAvailability(false) is called.
                if (!storeItem.isEmpty)
                {
                    int amount = storeItem.itemInstance != null ? storeItem.itemInstance.quantity : 0;
                    storeItem.enabled = true;
                    
                    // The quantity label shows the stock count, or 0 when the slot has no
                    // instance.
                    LocalizationComponent.SetFinalText(storeItem.quantity,amount.ToString());                    

                    storeItem.enabled = (amount > 0);
                    
                    showButton = showButton && (amount > 0);
                    
                    if (storeItem.itemInstance != null)
                    {
                        var hasMoney = MetagameManager.instance.GuildManager.GetLoot() >= storeItem.itemInstance.price;
                        storeItem.enabled = storeItem.enabled && hasMoney;
                        showButton = hasMoney ? showButton : false;
                    }

                    string itemId = storeItem.itemInstance.item.id;
                    
                    if (!MetagameManager.instance.InventoryManager.HasRoom(itemId))
                    {
                        storeItem.enabled = false;
                        showButton = false;
                    }
                    else
                    {
                        storeItem.enabled = storeItem.enabled;
                        showButton = storeItem.enabled ? showButton : false;
                    }

                    if (storeItem.buyButton != null)
                    {
                        // If keyboard or gamepad focus sits on a button that is about to become
                        // non-interactable, focus moves to FirstSelected so navigation is not left
                        // on a dead control.
                        if (!storeItem.enabled && EventSystem.current.currentSelectedGameObject == storeItem.buyButton.gameObject)
                        {
                            FirstSelected?.GetComponent<Selectable>()?.Select();
                        }

                        storeItem.buyButton.interactable = storeItem.enabled;
                    }

                    storeItem.SetAvailability(showButton);
                }
            }

            var eventSystem = EventSystem.current;
            var input = eventSystem.currentInputModule.input;
            // Tooltip dismissal reacts only in the frame the primary mouse button goes down, as
            // read through the current input module.
            if(!input.GetMouseButtonDown(0)) return;


            var tooltipRectTransform = tooltip.transform.GetComponent<RectTransform>();

            // The hit test uses the UI camera when UIManager is valid and falls back to
            // Camera.main. A press anywhere outside the tooltip rect hides the tooltip.
            var uiCamera = MonoSingleton<UIManager>.IsInstanceValid ? MonoSingleton<UIManager>.Instance.uiCamera : Camera.main;
            
            bool containsPoint =
                RectTransformUtility.RectangleContainsScreenPoint(tooltipRectTransform, input.mousePosition,
                    uiCamera);

            if (! containsPoint)
            {
                tooltip.gameObject.SetActive(false);
            }
        }

        public void OpenWindow(bool justOpenThisWindow = false)
        {
            // Unless justOpenThisWindow is set, UIManager is told first so it can apply the
            // visibility matrix built in Awake. The debug tab is added on every open.
            if (!justOpenThisWindow)
            {
                UIManager.Instance.OnShowWindow(this);
            }
            ShowStorePanel();
            AddCheats();
        }

        public void CloseWindow(bool justCloseThisWindow = false)
        {
            // Mirrors OpenWindow: UIManager is notified unless justCloseThisWindow is set, then
            // the panel hides and the debug tab is removed.
            if (!justCloseThisWindow)
            {
                UIManager.Instance.OnHideWindow(this);
            }
            HideStorePanel();
            RemoveCheats();
        }

        /// <summary>
        /// Adds a STORE tab when a debug panel exists. Its ReRoll button charges reRollPrice,
        /// rerolls the provider and reloads the slots, and it is enabled only when the price is
        /// non-negative and affordable. A second button rerolls without charging and is given no
        /// enable condition.
        /// </summary>
        private void AddCheats()
        {
            var panel = DebugPanelController.GetDebugPanel();
            if (panel == null)
            {
                return;
            }
            var tab = panel.AddTab("STORE");
            tab.genericPanel.AddButton("ReRoll", (_) =>
            {
                MetagameManager.instance.GuildManager.AddLoot(-reRollPrice);
                this.contentProvider.ReRoll();
                SetData(this.contentProvider.GetContent());
            }, (button) => button.SetEnabled(reRollPrice >= 0 && MetagameManager.instance.GuildManager.GetLoot() >= reRollPrice));
            
            tab.genericPanel.AddButton("ReRoll\nCHEAT", (_) =>
            {
                this.contentProvider.ReRoll();
                SetData(this.contentProvider.GetContent());
            }, null);
        }

        private void RemoveCheats()
        {
            var panel = DebugPanelController.GetDebugPanel();
            if (panel == null)
            {
                return;
            }
            // Removed by the same tab name that AddCheats uses.
            panel.RemoveTab("STORE");
        }

        public bool IsWindowOpen()
        {
            // Open state is the content object's own active flag, not its state in the hierarchy.
            return content.gameObject.activeSelf;
        }

        private bool _isInteractable;

        public bool IsInteractable
        {
            get => _isInteractable;
            set
            {
                // Expects a CanvasGroup on this GameObject. The flag toggles raycast blocking and
                // interactability together.
                var cg = GetComponent<CanvasGroup>();
                cg.blocksRaycasts = value;
                cg.interactable = value;
                _isInteractable = value;
            }
        }

        /// <summary>
        /// Fallback selection that LateUpdate uses when the focused buy button becomes disabled.
        /// </summary>
        public GameObject firstSelected;
        public GameObject FirstSelected
        {
            get => firstSelected;
            set => firstSelected = value;
        }

        /// <summary>
        /// Cancel routed by the EventSystem closes through the full CloseWindow path, so UIManager
        /// is notified and the completion callback runs.
        /// </summary>
        public void OnCancel(BaseEventData eventData)
        {
            this.CloseWindow();
        }
    }
}
