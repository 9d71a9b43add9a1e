/*
 * Renders one buff store row from the behaviour a BuffStoreModelAdapter gives for a hero position:
 * the stat icon, the current value, a count of green or red pips for the offered change, the price
 * and a localized tooltip. It can also swap the animated portrait for a PNG portrait image.
 * OnClick runs the purchase through the adapter and then calls SetItem again for the same
 * position, so the row always shows the adapter's latest state. Update polls the adapter every
 * frame to enable or disable the buy button, and the tooltip pops in on press and hides on release
 * or drag.
 */
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using ExoSkeleton.Code;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.Store;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Elrizo.Legends.View.Map.Screens.Store
{
public class UIBuffStoreItem : MonoBehaviour {
        public Image icon;
        public TextMeshProUGUI attributeValue;
        public TextMeshProUGUI attributeActionTypeValue;
        public GameObject tooltip;
        public Transform itemsContainer;
        public TextMeshProUGUI price;
        UIBuffStorePanel uiBuffStorePanel;
        public Button buyButton;
        public Image attributeActionTypeIcon;
        
        public GameObject upgradeButtons;
        public GameObject maxedOutMessage;
        [SerializeField] GameObject spendMoneyFX;

        public ExoSkeletonData portraitData;
        public Material grayscaleMaterial;
        
        public List<GameObject> emptySlots;
        public List<GameObject> greenSlots;
        public List<GameObject> redSlots;

        BuffStoreModelAdapter adapter;
        BuffStoreModelAdapter.BuffStoreItemBehavior itemBehavior;
        string tooltipTile;
        string tooltipDesc;

        /// <summary>
        /// SetItem looks the panel up as well, so the reference is set even when SetItem runs
        /// before Start.
        /// </summary>
        void Start() {
            uiBuffStorePanel = GetComponentInParent<UIBuffStorePanel>();
        }

        public void SetItem(BuffStoreModelAdapter adapter, int position) {
            uiBuffStorePanel = GetComponentInParent<UIBuffStorePanel>();

            this.adapter = adapter;
            // The adapter works out the action type, value, cost and hero position for this row,
            // and all later steps read from this copy.
            itemBehavior = this.adapter.GetHeroItemBehavior(position).Value;
            this.icon.sprite = adapter.buffStoreAsset.buffIcon;
            
            // Every pip is cleared first, because OnClick calls SetItem again on the same row and
            // pips left from the previous state would otherwise stay lit.
            emptySlots.ForEach(s => s.SetActive(false));
            redSlots.ForEach(s => s.SetActive(false));
            greenSlots.ForEach(s => s.SetActive(false));
            
            
            // A maxed-out stat hides the upgrade buttons, fills every green pip, greys the action
            // icon and moves selection onto the message so a controller still has a target.
            if (itemBehavior.actionType == AttributeActionType.MaxedOut)
            {
                upgradeButtons.SetActive(false);
                maxedOutMessage.SetActive(true);
                maxedOutMessage.GetComponent<Selectable>().Select();
                
                emptySlots.ForEach(s => s.SetActive(false));
                redSlots.ForEach(s => s.SetActive(false));
                greenSlots.ForEach(s => s.SetActive(true));
                
                attributeActionTypeIcon.material = grayscaleMaterial;

                uiBuffStorePanel.UpdateButtonsNavigation();
            }
            else
            {
                attributeActionTypeIcon.material = null;
                int actionType = (int) itemBehavior.actionType;
                // The action type, cast to int, picks the icon from the asset's buffActionIcon
                // array.
                attributeActionTypeIcon.sprite = this.adapter.buffStoreAsset.buffActionIcon [actionType];
                int actionValue = itemBehavior.actionValue;
                // For a positive value, one is taken off before drawing. For example, 3 becomes 2,
                // which lights green pips 0 and 1, leaves pip 2 empty and shows the text "2".
                if (actionValue > 0)
                {
                    actionValue--;
                    attributeActionTypeValue.color = new Color(93f / 255, 232f / 255, 34f / 255);
                    redSlots.ForEach(slot => slot.SetActive(false));
                    int i = 0;
                    for (; i < actionValue; i++)
                        greenSlots[i].SetActive(true);
                    for (; i < 3; i++)
                        emptySlots[i].SetActive(true);
                }
                else if (actionValue < 0)
                {
                    // For a negative value, the magnitude is used. For example, -2 lights red pips
                    // 0 and 1, leaves pip 2 empty and shows "2" in the red colour.
                    actionValue = Mathf.Abs(actionValue);
                    attributeActionTypeValue.color = new Color(254f / 255, 86f / 255, 61f / 255); 
                    greenSlots.ForEach(slot => slot.SetActive(false));
                    int i = 0;
                    for (; i < actionValue; i++)
                        redSlots[i].SetActive(true);
                    for (; i < 3; i++)
                        emptySlots[i].SetActive(true);
                }
                else
                {
                    // A zero value shows all three empty pips.
                    emptySlots.ForEach(s => s.SetActive(true));
                    redSlots.ForEach(s => s.SetActive(false));
                    greenSlots.ForEach(s => s.SetActive(false));
                }

                attributeActionTypeValue.SetFinalText(actionValue.ToString());
                price.SetFinalText(itemBehavior.actionCost.ToString());
            }

            // The tooltip text comes from the stat id together with the action type, so the same
            // stat can have different text for each kind of action.
            var key = Localization.LocalizationHelper.StatStoreItemKey(itemBehavior.statId, itemBehavior.actionType);
            var tooltip = Localization.LocalizationManager.instance.LocalizeString(key);
            this.tooltip.GetComponent<TooltipContent>().SetupTooltipContent("", tooltip, null, null, null);
            tooltipDesc = tooltip;
            
            attributeValue.SetFinalText(itemBehavior.currValue.ToString());
            
            // Enabling the component lets Update keep the buy button state current.
            enabled = true;
            
            int heroIndex = itemBehavior.heroPosition;
            // The row's heroPosition is used as an index into the full hero list. OnClick passes
            // this same value back as the position for SetItem.
            Hero hero = MetagameManager.instance.HeroManager.GetAllHeroes()[heroIndex];
            // Once a portrait file has replaced the skeleton, portraitData is destroyed; the row
            // keeps that image on later calls.
            if (hero != null && portraitData != null)
            {
                portraitData.UpdateAsset(hero.exoSkeletonDataAsset);
                
                portraitData.SetAnimFrame("Portrait", "StandStatic", 0);
                
                // The portrait path is <portraits path>/<uniqueId>/<uniqueId>_CHALLENGE.png.
                string imagePath = Path.Combine(ModManager.GetPortraitsPath(), hero.unitDefinition.uniqueId, hero.unitDefinition.uniqueId + "_CHALLENGE.png");
                if (File.Exists(imagePath))
                {
                    GameObject parentPortraitData = portraitData.gameObject;
                    // DestroyImmediate removes the skeleton components within this call rather
                    // than at the end of the frame. The same GameObject then carries the new
                    // Image.
                    DestroyImmediate(parentPortraitData.GetComponent<ExoSkeletonUIGraphic>());
                    DestroyImmediate(parentPortraitData.GetComponent<ExoSkeletonData>());
                    RectTransform parentPortraitRect = parentPortraitData.GetComponent<RectTransform>();
                    // The anchors and pivot are centred so the image sits in the middle of its
                    // parent.
                    parentPortraitRect.anchorMin = new Vector2(0.5f, 0.5f);
                    parentPortraitRect.anchorMax = new Vector2(0.5f, 0.5f);
                    parentPortraitRect.pivot = new Vector2(0.5f, 0.5f);

                    
                    byte[] textureBytes = File.ReadAllBytes(imagePath);
                    // The 2x2 size is only a starting size, because LoadImage resizes the texture
                    // to the dimensions of the PNG.
                    Texture2D xLocalizedTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false, linear: true);
                    xLocalizedTexture.LoadImage(textureBytes);
                    // The sprite covers the whole loaded texture and has a centred pivot.
                    Sprite portraitSprite = Sprite.Create(xLocalizedTexture,
                        new Rect(0, 0, xLocalizedTexture.width, xLocalizedTexture.height), new Vector2(0.5f, 0.5f));

                    parentPortraitData.AddComponent<Image>();
                    parentPortraitData.GetComponent<Image>().sprite = portraitSprite;
                    parentPortraitData.transform.SetParent(parentPortraitData.transform);
                }
            }
            else if (portraitData != null)
            {
                portraitData.UpdateAsset(null);
            }

            UpdateBuyButtonState();
        }

        public void OnClick()
        {
            // The purchase runs first, so the SetItem call that follows redraws the row with the
            // new value, pips and price.
            adapter.ExecuteAction(itemBehavior);
            SetItem(adapter, itemBehavior.heroPosition);

            MonoSingleton<ParticlesManager>.Instance.SpawnUIParticle(spendMoneyFX, buyButton.GetComponent<RectTransform>());
            
            // after buying a new buff, if the buff count is maxed OR the hero is max level
            // select the first item on the list for controller purposes
            if (!upgradeButtons.activeInHierarchy || !this.adapter.IsActionAvailable(this.itemBehavior))
            {
                uiBuffStorePanel.FirstSelected?.GetComponent<Selectable>()?.Select();
            }
            
            uiBuffStorePanel.UpdateButtonsNavigation();
        }

        /// <summary>
        /// The button state is polled every frame instead of waiting for change events.
        /// </summary>
        public void Update()
        {
            UpdateBuyButtonState();
        }

        public void UpdateBuyButtonState()
        {
            // The adapter is null until the first SetItem, so the button is left untouched before
            // then.
            if (adapter != null)
            {
                buyButton.interactable = adapter.IsActionAvailable(this.itemBehavior);
            }
        }

        public void CreateAndSetupTooltip() {
            // The search includes inactive children, because the tooltip is normally inactive.
            // This check stops a second tooltip from being created.
            if (GetComponentInChildren<TooltipContent>(true) == null)
            {
                var tooltipContentAndVisibilityController =
                    MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(transform);
                
                this.tooltip = tooltipContentAndVisibilityController.gameObject;
            }
        }

        public void OnButtonDown() {
            // The tooltip content is set again from the stored title and description every time it
            // is shown.
            tooltip.GetComponent<TooltipContent>().SetupTooltipContent(tooltipTile, tooltipDesc, null, null, null);
            SetTooltipVisibility(true);
        }

        public void OnButtonUp()
        {
            SetTooltipVisibility(false);
        }

        public void OnDrag()
        {
            SetTooltipVisibility(false);
        }

        void SetTooltipVisibility(bool b) {
            tooltip.SetActive(b);
            if (b) {
                // Completing any running tween first resets the scale to one before it is
                // multiplied by 0.8. Without this, quick repeated presses would keep shrinking it.
                // The tooltip then grows back to one over 0.2 s.
                tooltip.transform.DOKill(true);
                tooltip.transform.localScale *= 0.8f;
                tooltip.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
            }
        }
    }
}
