/*
 * Shows a single trait slot. In Start it finds its parent UITraitPanel and a child Button, and it
 * forwards purchases to the panel's ChooseTrait. A tooltip is created lazily through
 * TooltipManager. Pressing fills and shows it with the stored title and description, while release
 * or drag hides it.
 */
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.Legends.View.Utils;

namespace Elrizo.Legends.View.Map.Screens.Store
{
    public class UITraitItem : MonoBehaviour
    {
        public Image icon;
        public GameObject tooltip;
        public Transform itemsContainer;
        public SpriteListAsset spritesList;
        
        private UITraitPanel uiTraitPanel;
        public Button buyButton;

        private string tooltipTile;
        private string tooltipDesc;

        private void Awake()
        {
            
        }

        private void Start()
        {
            uiTraitPanel = GetComponentInParent<UITraitPanel>();
            // GetComponentInChildren also checks this object, and the result replaces any button
            // assigned in the inspector.
            buyButton = GetComponentInChildren<Button>();
        }

        public void SetItem(StoreContent.StoreItem item)
        {
        }

        public void OnClick()
        {
        }

        public void CreateAndSetupTooltip()
        {
            // Creates a tooltip only when none is assigned, so repeated calls reuse the first one.
            // OnButtonDown needs it to exist.
            if (tooltip == null)
            {
                var tooltipObject = TooltipManager.Instance.CreateAndSetupTooltip(transform);
                tooltip = tooltipObject.gameObject;
            }
        }


        public void OnButtonDown()
        {
            tooltip.GetComponent<TooltipContent>().SetupTooltipContent(tooltipTile, tooltipDesc);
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

        private void SetTooltipVisibility(bool b)
        {
            tooltip.SetActive(b);
        }

        public void BuyItem()
        {
            // Does nothing when Start found no parent panel.
            if(uiTraitPanel != null)
                uiTraitPanel.ChooseTrait(this);
        }
    }
}
