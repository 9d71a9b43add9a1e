/*
 * Confirms the current target choice in the unit interaction HUD. Start finds the UnitController,
 * the Frame image, the TargetInteractionView and an optional Chance text, then sets the frame from
 * the asset's Free config. A tap is ignored while the confirm button is being dragged. Otherwise
 * it flags the press in InterfaceDataRepository and sends the repository's selection to the
 * UnitController. Move buttons select a path target; any other type selects a point or a unit.
 * GetAPCostSprite maps an action-point cost to a frame or chance sprite.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.AssetBundles;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.View.Hud;
using Elrizo.Localization;
using TMPro;

public class ConfirmButton : Icon
{
    public ConfirmButtonType buttonType;
    public ConfirmButtonAsset buttonAsset;
    public Image imageFrame;
    UnitController unitController;
    public TextMeshProUGUI chanceText;
    private TargetInteractionView targetView;

    public override void Start()
    {
        base.Start();

        unitController = FindObjectOfType<UnitController>();
        if(unitController == null)
        {
            // OnTap calls the UnitController without checks, so Start fails right away when there
            // is none.
            throw new Exception("Error: UnitController not found!.");
        }

        //find the image frame cached
        imageFrame = this.transform.Find("Frame").GetComponent<Image>();

        targetView = GameObject.FindObjectOfType<TargetInteractionView>();
        
        var chanceImage = transform.Find("Chance");
        if (chanceImage != null)
        {
            chanceText = chanceImage.GetComponent<TextMeshProUGUI>();

            // Used to let other processes detect that Chance text is free and initialize it
            LocalizationComponent.SetFinalText(chanceText, "", false);
        }

        if (buttonAsset != null)
        {
            // Single throws unless exactly one Free entry exists for this button type.
            var config = buttonAsset.GetButtonConfig(buttonType).values.Single(c => c.cost == ConfirmButtonCostType.Free);
            imageFrame.sprite = config.frame;
        }
    }

    public override void OnTap()
    {
        if (targetView.draggingConfirmButton)
            return;

        //Validation for ensuring that the button was pressed
        InterfaceDataRepository.instance.buttonPressed = true;
        InterfaceDataRepository repo = InterfaceDataRepository.instance;

        switch (buttonType)
        {
            case ConfirmButtonType.Move:
                {
                    unitController.SelectPathTarget(repo.PointSelected, true);
                    break;
                }

            default:
                {
                    // A selected point takes precedence over a selected unit, and with neither
                    // selected the tap does nothing.
                    if (repo.hasPointSelected)
                    {
                        unitController.SelectPoint(repo.PointSelected, true);
                    }
                    else if (repo.selectedUnit != null)
                    {
                        UnitViewComponent target = repo.selectedUnit.unitView;
                        unitController.SelectUnit(target, true);
                    }
                    break;
                }
        }
    }

    Sprite GetAPCostSprite(int apCost,bool withChance)
    {
        ConfirmButtonCostConfig config;
        // A cost of 1 maps to Yellow and 2 to Blue, while any other cost, including 0 or 3, maps
        // to Free. withChance then picks the chance sprite over the frame.
        if (apCost == 1)
        {
            config = buttonAsset.GetButtonConfig(buttonType).values.SingleOrDefault(b => b.cost == ConfirmButtonCostType.Yellow);
        }
        else if (apCost == 2)
        {
            config = buttonAsset.GetButtonConfig(buttonType).values.SingleOrDefault(b => b.cost == ConfirmButtonCostType.Blue);
        }
        else
        {
            config = buttonAsset.GetButtonConfig(buttonType).values.SingleOrDefault(b => b.cost == ConfirmButtonCostType.Free);
        }

        if (withChance)
            return config.chance;
        else
            return config.frame;
    }

    private void SetChanceImage(bool setOn, int apCost)
    {
        imageFrame.sprite = GetAPCostSprite(apCost, setOn);
    }
}
