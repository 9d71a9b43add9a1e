/*
 * Displays one StoreItem slot in a store grid. SetItem fills the tooltip texts, quantity, price
 * and icon. Purchases and cancel input go to the enclosing UIStorePanel, which is found in Start.
 * The tooltip opens on button down, on pointer enter when the TooltipManager allows it, or on
 * buy-button selection in focus-mode navigation. It closes on drag or deselection. SetAsEmpty and
 * SetAvailability change only the slot's visuals and interactivity.
 */
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Map;
using static Elrizo.Legends.Model.Metagame.Map.StoreContent;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using Elrizo.Legends.View.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.View.Map.Screens.Store
{
    public class UIStoreItem : MonoBehaviour
    {
        public Image icon;
        public TextMeshProUGUI quantity;
        public StoreItem itemInstance;
        public GameObject tooltip;
        public Transform itemsContainer;
        public TextMeshProUGUI price;
        public SpriteListAsset spritesList;

        private UIStorePanel uiStorePanel;
        public Button buyButton;

        public GameObject itemParticle;

        public bool isEmpty;

        private string tooltipTile;
        private string tooltipDesc;
        
        public Material grayScaleMaterial;
        public Image buttonCoinImage;
        public ButtonStatesBehavior statesBehavior;

        private void Awake()
        {
        }

        void Start()
        {
            // Before Start runs, uiStorePanel is null, so BuyItem and OnCancel do nothing toward
            // the panel.
            uiStorePanel = GetComponentInParent<UIStorePanel>();
        }

        public void SetItem(StoreItem item)
        {
            // Casting to object forces a reference comparison, so setting the same instance again
            // is skipped. Passing null clears itemInstance but leaves the previous texts and icon
            // on screen.
            if ((object)item == itemInstance) return;
            
            itemInstance = item;

            if (itemInstance == null) return;
            
            var title = LocalizationManager.instance.LocalizeString(LocalizationHelper.ItemNameKey(item.item));

            var desc = LocalizationManager.instance.TryLocalizeString(LocalizationHelper.ItemDescKey(item.item), LocalizationHelper.ItemDescParams(item.item));
            
            tooltip.GetComponent<TooltipContent>().SetupTooltipContent(title, desc);
            // The localized strings are cached so that OpenTooltip can apply them again each time
            // it opens.
            tooltipTile = title;
            tooltipDesc = desc;
            
            quantity.SetFinalText(item.quantity.ToString());
            price.SetFinalText(item.price.ToString());

            icon.sprite = spritesList.GetSpriteByName(item.item.icon);

            enabled = true;
        }

        public void OnClick()
        {
        }

        public void OnButtonDown()
        {
            OpenTooltip();
        }

        private void OpenTooltip()
        {
            tooltip.GetComponent<TooltipContent>().SetupTooltipContent(tooltipTile, tooltipDesc);
            
            SetTooltipVisibility(true);
        }

        public void OnDrag()
        {
            SetTooltipVisibility(false);
        }

        private void SetTooltipVisibility(bool b)
        {
            tooltip.SetActive(b);
            
            if (b)
            {
                // Completing any running tween first resets the scale to its end value of 1, so
                // the 0.8 multiply always starts from full size. For example, mid-tween at 0.9, it
                // jumps to 1, then to 0.8, then eases back to 1.
                tooltip.transform.DOKill(true);

                tooltip.transform.localScale *= 0.8f;
                tooltip.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutCubic);
            }
        }

        public void BuyItem()
        {
            if (uiStorePanel != null)
            {
                uiStorePanel.BuyItem(this);

                if (itemParticle != null)
                {
                    // Turning the object off and on again reruns its enable-time behavior on every
                    // purchase.
                    itemParticle.SetActive(false);
                    itemParticle.SetActive(true);
                }
            }
        }

        public void OnSelectBuyButton(BaseEventData eventData)
        {
            if (AppleTVFocusModeUtils.useFocusModeNavigation)
            {
                OnButtonDown();
            }
        }

        public void OnDeselectBuyButton(BaseEventData eventData)
        {
            if (AppleTVFocusModeUtils.useFocusModeNavigation)
            {
                SetTooltipVisibility(false);
            }
        }

        /// <summary>
        /// Marking the event as used stops further handling before it is forwarded to the panel,
        /// which closes the store.
        /// </summary>
        public void OnCancel(BaseEventData eventData)
        {
            eventData.Use();
            uiStorePanel?.OnCancel(eventData);
        }

        public void SetAsEmpty(bool isEmpty)
        {
            // These child lookups by name must succeed, or the calls throw. An empty slot only
            // disables statesBehavior, and SetAvailability(true) is what turns it back on.
            transform.Find("Holder").gameObject.SetActive(!isEmpty);
            transform.Find("Quantity").gameObject.SetActive(!isEmpty);
            Button b = GetComponentInChildren<Button>();
            b.interactable = !isEmpty;
            b.transform.Find("Icon").gameObject.SetActive(!isEmpty);
            b.transform.Find("Price").gameObject.SetActive(!isEmpty);

            this.isEmpty = isEmpty;
            if (isEmpty) statesBehavior.enabled = false;
        }

        public void SetAvailability(bool isAvailable)
        {
            // A null material falls back to the default UI material, and the coin image always
            // follows the icon's material.
            icon.material = (isAvailable) ? null : grayScaleMaterial;
            buttonCoinImage.material = icon.material;

            statesBehavior.enabled = isAvailable;
        }

        public void OnPointerEnter(BaseEventData eventData)
        {
            if (MonoSingleton<TooltipManager>.Instance.IsOpenOnMouseOver())
            {
                OpenTooltip();
            }
        }
    }
}
