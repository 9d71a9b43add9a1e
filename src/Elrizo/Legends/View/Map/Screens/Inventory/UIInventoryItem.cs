/*
 * Shows one inventory slot and drives using or discarding its item. SetItem or OverrideWith fill
 * the icon, quantity badge and tooltip, and OnClick opens the shared use/trash panel with its
 * buttons wired to this slot. OnClickUseButton either applies the item at once or, for items that
 * target a unit, dims the inventory with the block panel, animates the icon and lets the hero bar
 * pick a target for UseItem. The usingItem flag links that pending state to LateUpdate and
 * CancelUsingItem, which undo the highlight, icon animation and block panel when a click lands
 * elsewhere. Start takes the hero bar and hero-manage screen from the map manager singleton when
 * it is valid, else from an AdventureMetagameManager found in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View.Utils;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using Elrizo.Legends.View.AdventureMetagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using DarkTonic.MasterAudio;

namespace Elrizo.Legends.View.Map.Screens.Inventory
{
    public class UIInventoryItem : MonoBehaviour, IPointerEnterHandler
    {
        public Image icon;
        public TextMeshProUGUI quantity;
        public ItemInstance itemInstance;

        public TextMeshProUGUI debugText;
        public Image flashImage;
        public SpriteListAsset spritesList;
        /// <summary>
        /// Starts at int.MinValue so the first RefreshQuantity call sees a change and writes the
        /// label, even for a count of zero.
        /// </summary>
        public int oldQuantityValue = int.MinValue;
        public bool inStore;
        public UseInfoContent useInfo;
        public UIInventoryPanel uIInventoryPanel;
        public UIInventoryRefreshRequestConfig useRefreshRequestConfig;
        public UIInventoryRefreshRequestConfig trashRefreshRequestConfig;

        private Image mapHeroBarHighlightImage;
        private Elrizo.Legends.View.AdventureMetagame.AdventureMetagameManager adventureMetagameManager;
        private UIHeroManage uIHeroManage;
        private MapHeroBarComponent heroBar;
        /// <summary>
        /// Set by OnClickUseButton while a target is awaited; cleared by UseItem or
        /// CancelUsingItem, and read by LateUpdate to decide whether a stray click cancels.
        /// </summary>
        private bool usingItem;
        private Color useButtonTextColorOri;
        /// <summary>
        /// The block panel's click handler saved by OpenBlockPanel so CloseBlockPanel can put it
        /// back.
        /// </summary>
        private System.Action previousBlockOnClickAction;

        void Awake()
        {
            debugText.gameObject.SetActive(false);
        }

        // Start is called before the first frame update
        void Start()
        {
            // In the map scene the singleton supplies the references and adventureMetagameManager
            // stays null; OnClick hides the use button only when adventureMetagameManager was
            // found.
            if (MonoSingleton<NewMapManagerComponent>.IsInstanceValid)
            {
                mapHeroBarHighlightImage = MonoSingleton<NewMapManagerComponent>.Instance.heroBar.heroBarBorder;
                uIHeroManage = MonoSingleton<NewMapManagerComponent>.Instance.heroManageUI.GetComponent<UIHeroManage>();
                heroBar = MonoSingleton<NewMapManagerComponent>.Instance.heroBar;
            }
            else
            {
                adventureMetagameManager = FindObjectOfType<AdventureMetagameManager>();
                if (adventureMetagameManager != null)
                {
                    mapHeroBarHighlightImage = adventureMetagameManager.heroBar.heroBarBorder;
                    uIHeroManage = adventureMetagameManager.heroManageUI.GetComponent<UIHeroManage>();
                    heroBar = adventureMetagameManager.heroBar;
                }
            }
            Button useButton = useInfo.useButton.GetComponent<Button>();
            if (useButton != null)
            {
                TextMeshProUGUI textMesh = useButton.GetComponentInChildren<TextMeshProUGUI>();
                if (textMesh != null)
                {
                    // Kept so OnClick can restore the text colour after greying it for an unusable
                    // item.
                    useButtonTextColorOri = textMesh.color;
                }
            }
        }

        public void ResetSlot()
        {
            // DOKill(true) completes running tweens first, so a scale or looped shake ends before
            // the transform values are reset.
            icon.transform.DOKill(true);
            icon.transform.localScale = Vector3.one;
            icon.transform.localRotation = Quaternion.identity;
            icon.color = Color.white;
        }

        public void SetItem(ItemInstance item)
        {
            ResetSlot();

            // An empty slot hides its icon and disables the button on the child named "Holder".
            if (item == null)
            {
                icon.gameObject.SetActive(false);
                this.transform.Find("Holder").GetComponent<Button>().interactable = false;
            }
            else
            {
                icon.sprite = spritesList.GetSpriteByName(item.itemDefinition.icon);
                icon.gameObject.SetActive(true);
                this.transform.Find("Holder").GetComponent<Button>().interactable = true;
            }

            // Tooltip text is rebuilt only when a different instance arrives; the quantity is
            // refreshed on every call.
            if (item != itemInstance)
            {
                itemInstance = item;

                if (itemInstance != null)
                {
                    var title = LocalizationManager.instance.LocalizeString(LocalizationHelper.ItemNameKey(item.itemDefinition));
                    var description = LocalizationManager.instance.TryLocalizeString(LocalizationHelper.ItemDescKey(item.itemDefinition), LocalizationHelper.ItemDescParams(item.itemDefinition));
                    GetComponent<TooltipContentAndVisibilityController>().SetupTooltipContent(title, description);
                }
            }

            RefreshQuantity();
        }

        public void RefreshQuantity()
        {
            // A null item counts as 0, which hides the badge.
            var itemQuantity = ((itemInstance == null) ? 0 : itemInstance.quantity);
            // The text is rewritten only on a change, while badge visibility is set each time.
            if (itemQuantity != oldQuantityValue)
            {
                oldQuantityValue = itemQuantity;
                quantity.text = itemQuantity.ToString();
            }

            if (itemQuantity > 0)
            {
                quantity.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                quantity.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Copies the displayed state of another slot, including its cached oldQuantityValue, so a
        /// later RefreshQuantity compares against the copied count. Tooltip title and description
        /// are copied straight into the fields rather than through SetupTooltipContent.
        /// </summary>
        public void OverrideWith(UIInventoryItem uiItem)
        {
            ResetSlot();

            itemInstance = uiItem.itemInstance;
            icon.sprite = uiItem.icon.sprite;
            icon.gameObject.SetActive(uiItem.icon.gameObject.activeSelf);

            this.transform.Find("Holder").GetComponent<Button>().interactable = (uiItem?.itemInstance != null);

            var ttcur = GetComponent<TooltipContentAndVisibilityController>();
            var ttcuri = uiItem.GetComponent<TooltipContentAndVisibilityController>();
            ttcur.title = ttcuri.title;
            ttcur.description = ttcuri.description;

            oldQuantityValue = uiItem.oldQuantityValue;
            quantity.text = uiItem.quantity.text;
            quantity.transform.parent.gameObject.SetActive(uiItem.quantity.transform.parent.gameObject.activeSelf);
        }

        public void OnClick()
        {
            if (itemInstance == null)
            {
                return;
            }

            // Clicks are ignored while the inventory panel is processing a refresh.
            if (MonoSingleton<UIInventoryPanel>.Instance.processingRefreshRequest)
            {
                return;
            }
            
            // The use button is shown only outside the store, for items with a map use handler,
            // and not in the adventure scene.
            bool showUseButton = (!inStore && itemInstance.itemDefinition.mapUseHandler != null && adventureMetagameManager == null);
            useInfo.useButton.SetActive(showUseButton);
            uIInventoryPanel.useInfoActive = useInfo.gameObject;

            // The buttons' grandparent is hidden whenever the panel is not interactable.
            useInfo.useButton.transform.parent.parent.gameObject.SetActive(uIInventoryPanel.IsInteractable);

            // Listeners are cleared before adding, so the buttons act only for the slot clicked
            // last and repeated clicks don't stack handlers.
            useInfo.trashButton.GetComponent<Button>().onClick.RemoveAllListeners();
            useInfo.trashButton.GetComponent<Button>().onClick.AddListener(OnClickTrashButton);

            useInfo.useButton.GetComponent<Button>().onClick.RemoveAllListeners();
            useInfo.useButton.GetComponent<Button>().onClick.AddListener(OnClickUseButton);

            MonoSingleton<TooltipManager>.Instance.OpenTooltip(GetComponent<TooltipContentAndVisibilityController>(), true);

            bool use = showUseButton;
            // For targeted items use is recomputed: true if any hero on the bar passes
            // mapCanUseOnTarget, and a missing check counts as a pass.
            if (itemInstance.itemDefinition.targetUnit)
            {
                use = heroBar.AnyValid(hero => itemInstance.itemDefinition.mapCanUseOnTarget?.Invoke(itemInstance, hero) ?? true);
            }
            
            var useButtonC = useInfo.useButton.GetComponent<Button>();
            if (useButtonC != null)
            {
                useButtonC.interactable = use;
                
                Color clr;
                if (use)
                {
                    clr = useButtonTextColorOri;
                }
                else
                {
                    clr = new Color(0.7f, 0.7f, 0.7f, 1f);
                }
                useButtonC.GetComponentInChildren<TextMeshProUGUI>().color = clr;
            }

            // Focus goes to the use button only when it is shown and usable; otherwise the trash
            // button is selected.
            if ((showUseButton && use))
            {
                useInfo.useButton.GetComponent<Button>().Select();
            }
            else
            {
                useInfo.trashButton.GetComponent<Button>().Select();
            }

            uIInventoryPanel.lastSelectedItem = this;
            // Closes a block panel left open from an earlier pending use.
            CloseBlockPanel();
        }

        /// <summary>
        /// Receives null for untargeted items or the hero picked on the bar. The target is checked
        /// again; on success the handler runs, an event is dispatched to the map handlers, the use
        /// is reported and consumed items are removed, and on failure only a different sound plays.
        /// Cleanup then runs in both cases.
        /// </summary>
        private void UseItem(object target)
        {
            usingItem = false;
            if (itemInstance.itemDefinition.mapCanUseOnTarget?.Invoke(itemInstance, target) ?? true)
            {
                MasterAudio.PlaySound("krl_sfx_mapGeneric_useItem");
                itemInstance.itemDefinition.mapUseHandler(itemInstance, target);
                MetagameManager.instance.MapManager.DispatchEventToAllHandlers("usedItemActive", new Model.Game.Units.Abilities.AbilityContext());
                MetagameManager.instance.MorgueManager.ReportItemUsed(itemInstance.itemDefinition);
                MetagameManager.instance.InventoryManager.RemoveConsumedItems();

                // Saving is skipped while the map manager has a pending ephemeral.
                if (!MetagameManager.instance.MapManager.HasPendingEphemeral)
                {
                    MetagameManager.instance.SaveGameManager.Save();
                }
            }
            else
            {
                MasterAudio.PlaySound("krl_sfx_mapGeneric_eventOptionButtonFalse");
            }

            // With items left, the icon first tweens to local y 0 over 0.2 s and cleanup runs on
            // completion; with none left it runs at once. Both paths refresh hero modifiers, clear
            // hero highlighting, reset the icon, close the block panel and refresh the inventory
            // with the use config.
            if (itemInstance.quantity > 0)
            {
                icon.rectTransform.DOLocalMoveY(0f, 0.2f).OnComplete(() =>
                {
                    uIHeroManage.RefreshModifiers();
                    heroBar.SetHighlightingVisibility(false, null, null);
                    HighlightItemIconWithAnim(false);
                    CloseBlockPanel();
                    uIInventoryPanel.Refresh(new UIInventoryRefreshRequest { config = useRefreshRequestConfig });
                });
            }
            else
            {
                uIHeroManage.RefreshModifiers();
                heroBar.SetHighlightingVisibility(false, null, null);
                HighlightItemIconWithAnim(false);
                CloseBlockPanel();
                uIInventoryPanel.Refresh(new UIInventoryRefreshRequest { config = useRefreshRequestConfig });
            }
        }

        /// <summary>
        /// Showing scales the icon to 1.3 over 0.2 s, then shakes its z rotation up to 30 degrees
        /// endlessly (SetLoops(-1)); outside the map scene the hero bar window is opened first.
        /// </summary>
        private void HighlightItemIconWithAnim(bool show)
        {
            var rectTransformIcon = icon.transform.GetComponent<RectTransform>();
            if (show)
            {
                if (!MonoSingleton<NewMapManagerComponent>.IsInstanceValid)
                {
                    heroBar.OpenWindow(false);
                }

                rectTransformIcon.DOKill(true);
                rectTransformIcon.DOScale(1.3f, 0.2f).OnComplete(() =>
                {
                    rectTransformIcon.DOShakeRotation(0.4f, new Vector3(0f, 0f, 30f), 10, 90f, true).SetLoops(-1);
                });
            }
            else if (DOTween.IsTweening(rectTransformIcon))
            {
                rectTransformIcon.DOKill(true);
                rectTransformIcon.DOScale(1f, 0.1f);
                rectTransformIcon.localRotation = Quaternion.identity;
            }
            else
            {
                rectTransformIcon.localRotation = Quaternion.identity;
                rectTransformIcon.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// In the store this only sets usingItem and hides the tooltip. Targeted items wait for a
        /// hero-bar pick; others are used at once with a null target.
        /// </summary>
        public void OnClickUseButton()
        {
            if (itemInstance == null)
            {
                return;
            }
            usingItem = true;
            if (!inStore)
            {
                if (itemInstance.itemDefinition.targetUnit)
                {
                    MasterAudio.PlaySound("krl_sfx_mapGeneric_metalButtonPress");
                    OpenBlockPanel();
                    HighlightItemIconWithAnim(true);
                    // The predicate marks which heroes accept the item; the callback sends the
                    // picked hero to UseItem.
                    heroBar.SetHighlightingVisibility(true,
                        target => itemInstance.itemDefinition.mapCanUseOnTarget?.Invoke(itemInstance, target) ?? true,
                        target =>
                        {
                            UseItem(target);
                        });
                }
                else
                {
                    UseItem(null);
                }
            }
            GetComponent<TooltipContentAndVisibilityController>().tooltipContent.GetComponent<TooltipHandler>().HideTooltip();
        }

        /// <summary>
        /// Shows the block panel, fades its image to half-transparent black over 0.35 s, and swaps
        /// its click handler to close it after saving the old one.
        /// </summary>
        private void OpenBlockPanel()
        {
            uIInventoryPanel.inventoryBlockPanel.SetActive(true);
            uIInventoryPanel.inventoryBlockPanel.GetComponent<CanvasGroup>().alpha = 1f;
            uIInventoryPanel.inventoryBlockPanel.GetComponent<Image>().DOColor(new Color(0f, 0f, 0f, 0.5f), 0.35f);

            var onClickComponent = uIInventoryPanel.inventoryBlockPanel.GetComponent<BlockPanelOnClick>();
            previousBlockOnClickAction = onClickComponent.onClick;
            onClickComponent.onClick = () => { CloseBlockPanel(); };
        }

        /// <summary>
        /// Restores the saved handler, hides the panel and zeroes its alpha, skipping the work when
        /// the panel or its object is null.
        /// </summary>
        private void CloseBlockPanel()
        {
            var uipanel = uIInventoryPanel;
            if (uipanel != null)
            {
                var blockPanel = uipanel.inventoryBlockPanel;
                if (blockPanel != null)
                {
                    blockPanel.GetComponent<BlockPanelOnClick>().onClick = previousBlockOnClickAction;
                    blockPanel.SetActive(false);
                    blockPanel.GetComponent<CanvasGroup>().alpha = 0f;
                }
            }
        }

        public void OnClickTrashButton()
        {
            if (itemInstance == null)
            {
                return;
            }

            string message = LocalizationManager.instance.LocalizeString("INVENTORY_DISCARD_ITEM_CONFIRM");
            string yesOption = LocalizationManager.instance.LocalizeString("BUTTON_YES");
            string noOption = LocalizationManager.instance.LocalizeString("BUTTON_NO");

            // Index 0 of the options is yes; any other answer leaves the item untouched.
            MonoSingleton<UISimpleModalDialog>.Instance.ShowSimpleModalDialog(message, new string[] { yesOption, noOption }, i =>
            {
                if (i == 0)
                {
                    // Setting quantity to 0 lets RemoveConsumedItems drop the item before the game
                    // is saved and the inventory refreshed with the trash config.
                    itemInstance.quantity = 0;
                    MetagameManager.instance.InventoryManager.RemoveConsumedItems();
                    MetagameManager.instance.SaveGameManager.Save();
                    MonoSingleton<UIInventoryPanel>.Instance
                        .Refresh(new UIInventoryRefreshRequest {config = trashRefreshRequestConfig});

                    GetComponent<TooltipContentAndVisibilityController>().tooltipContent.GetComponent<TooltipHandler>().HideTooltip();
                }
            }, new bool[2], -1);
        }

        public void OnPress()
        {
            if (itemInstance == null)
            {
                return;
            }

            if (inStore)
            {
                return;
            }
        }

        public void OnRelease()
        {
            if (itemInstance == null)
            {
                return;
            }

            if (inStore)
            {
                return;
            }
        }

        /// <summary>
        /// Does nothing unless a targeted use is pending; otherwise it undoes highlighting, icon
        /// animation and block panel.
        /// </summary>
        public void CancelUsingItem()
        {
            if (!usingItem)
            {
                return;
            }
            heroBar.SetHighlightingVisibility(false, null, null);
            HighlightItemIconWithAnim(false);
            CloseBlockPanel();
            usingItem = false;
        }

        /// <summary>
        /// Checked on each left-button press. A press on the hero bar border while the block panel
        /// is up clears UI selection and keeps the pending use for the hero bar; any other press
        /// cancels it.
        /// </summary>
        public void LateUpdate()
        {
            var inputModule = UnityEngine.EventSystems.EventSystem.current.currentInputModule;
            BaseInput input = inputModule.input;
            if (input.GetMouseButtonDown(0) && useInfo != null)
            {
                bool useInfoActive = useInfo.gameObject.activeSelf;
                var uiCamera = MonoSingleton<UIManager>.Instance.uiCamera;
                if (!(mapHeroBarHighlightImage != null && RectTransformUtility.RectangleContainsScreenPoint(mapHeroBarHighlightImage.rectTransform, input.mousePosition, uiCamera) && uIInventoryPanel.inventoryBlockPanel.activeSelf))
                {
                    if (usingItem)
                    {
                        CancelUsingItem();
                    }
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }

#region Animations

        /// <summary>
        /// Only "dissapear" (spelled that way) is handled: the icon shrinks to 0 over 0.35 s with
        /// an InBack ease. Other names do nothing.
        /// </summary>
        public void PlayItemAnim(string anim)
        {
            switch (anim)
            {
                case "dissapear":
                    icon.transform.DOScale(0f, 0.35f).SetEase(Ease.InBack);
                    break;
            }
        }

#endregion

        /// <summary>
        /// Hovering forwards this slot's tooltip controller to the tooltip manager.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            MonoSingleton<TooltipManager>.Instance.OnMouseOver(GetComponent<TooltipContentAndVisibilityController>(), true);
        }
        
    }
}
