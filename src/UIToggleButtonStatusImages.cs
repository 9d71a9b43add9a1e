/*
 * Switches a Button's images between an on set and an off set of sprites. SetButtonImages stores
 * the state that the DefaultSprite and SelectedSprite getters read, so it must run after Start has
 * fetched the Button. Cancel events are passed up to the parent hierarchy unless this object
 * carries a ButtonStatesBehavior.
 */
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Button = UnityEngine.UI.Button;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Model.Game;
using Image = UnityEngine.UI.Image;
using Elrizo.Legends.Controller;
using UnityEngine.Serialization;
using UnityEngine.Rendering;

[RequireComponent(typeof(Button))]
public class UIToggleButtonStatusImages : MonoBehaviour, ISelectHandler, ICancelHandler
{
    [SerializeField]
    private Sprite defaultSpriteOn;

    [SerializeField]
    private Sprite defaultSpriteOff;

    [SerializeField]
    private Sprite selectedSpriteOn;

    [SerializeField]
    private Sprite selectedSpriteOff;

    private Button baseButton;

    private bool isOn;

    private void Start()
    {
        baseButton = gameObject.GetComponent<Button>();
    }

    /// <summary>
    /// Highlighted and pressed sprites are cleared so only the selected state swaps the image, and
    /// the layout is rebuilt at once after the sprite change.
    /// </summary>
    public void SetButtonImages(bool isOn)
    {
        this.isOn = isOn;
        baseButton.image.sprite = DefaultSprite;
        SpriteState spriteState = baseButton.spriteState;
        spriteState.selectedSprite = SelectedSprite;
        spriteState.highlightedSprite = null;
        spriteState.pressedSprite = null;
        baseButton.spriteState = spriteState;
        LayoutRebuilder.ForceRebuildLayoutImmediate(baseButton.GetComponent<RectTransform>());
    }

    public Sprite SelectedSprite
    {
        get
        {
            if (!isOn)
            {
                return selectedSpriteOff;
            }
            return selectedSpriteOn;
        }
    }

    public Sprite DefaultSprite
    {
        get
        {
            if (!isOn)
            {
                return defaultSpriteOff;
            }
            return defaultSpriteOn;
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
    }

    /// <summary>
    /// ExecuteHierarchy starts at the parent, so the first cancel handler above this object
    /// receives the event and this handler is not called again.
    /// </summary>
    public void OnCancel(BaseEventData eventData)
    {
        if (gameObject.GetComponent<ButtonStatesBehavior>() == null)
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.cancelHandler);
        }
    }
}
