/*
 * Base behaviour for pressable UI icons. A press shrinks the icon and a release scales it back,
 * and each is split into primary and secondary virtual hooks for subclasses. Hovering can force
 * focus onto the icon through the focus-mode utility.
 */
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine;
using Elrizo.Legends.Controller.Game.Activities;
using Object = UnityEngine.Object;
using UnityEngine.UI;

using TextMeshProUGUI = TMPro.TextMeshProUGUI;
using RectTransform = UnityEngine.RectTransform;


public class Icon : MonoBehaviour
{
	
	public Vector3            posOffsetOnSelect = Vector3.zero;
	/// <summary>
	/// Scale to restore on release, captured on each primary press before the icon shrinks.
	/// </summary>
	public Vector3            oriLocalScale     = Vector3.one;
    private Sprite iconSprite;

	public TextMeshProUGUI description;
	public bool            isSelectable = false;
	public bool            isSelected   = false;
	public Image	       image;
    protected RectTransform rectTransform;

    
    public bool isDraggable = false;


    
    protected bool justStoppedDragging = false;

	protected bool forceFocusMode;		

    public Sprite IconSprite
    {
        get { return iconSprite; }
        set { iconSprite = value; }
    }

	private Sprite iconSpriteConfirmButton;

    public Sprite IconSpriteConfirmButton
    {
        get { return iconSpriteConfirmButton; }
        set { iconSpriteConfirmButton = value; }
    }

    public virtual void Start()
	{
		rectTransform = transform.GetComponent<RectTransform>();
	}

	private bool IsPrimary(BaseEventData eventData)
	{
		PointerEventData pointerEventData = eventData as PointerEventData;
		// Non-pointer events count as primary, as do the left mouse button (-1) and touches (0 and
		// up). Right and middle clicks (-2, -3) are secondary.
		return pointerEventData == null || pointerEventData.pointerId >= -1;
	}

	public void OnPressed(BaseEventData eventData)
    {
        if (IsPrimary(eventData))
        {
            if(isDraggable)
            {
                InterfaceDataRepository.instance.isButtonPressedDraggable = true;
                // The icon's parent, not the icon itself, is recorded as the object being dragged.
                InterfaceDataRepository.instance.goConfirmButtonBeingDragged = gameObject.transform.parent.gameObject;
            }

            // A press during a running scale tween keeps the earlier scale. Reading localScale
            // mid-tween would store a shrunk value, and the icon would get smaller after each
            // release. The primary hook is skipped as well.
            if (DOTween.IsTweening(transform))
                return;

            
            if (rectTransform != null)
            {
                oriLocalScale = rectTransform.localScale;
            }
            else
            {
                oriLocalScale = transform.localScale;
            }

            if (rectTransform == null)
                transform.DOScale(oriLocalScale / 1.1f, 0.1f);
            else
                rectTransform.DOScale(oriLocalScale / 1.1f, 0.1f);

            OnPressedPrimary();
        
		}
		else
		{
			OnPressedSecondary();
		}
    }

    protected virtual void OnPressedPrimary()
    {

    }

    protected virtual void OnPressedSecondary()
    {

    }

    public virtual void OnReleased(BaseEventData eventData)
    {
		if (IsPrimary(eventData))
		{
			OnReleasedPrimary();
		}
		else
		{
			OnReleasedSecondary();
		}
    }

    protected virtual void OnReleasedPrimary()
    {
        // Clears the drag flag on every primary release, whether or not the icon is draggable.
        InterfaceDataRepository.instance.isButtonPressedDraggable = false;
        rectTransform = transform.GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            transform.DOScale(oriLocalScale, 0.1f);
        }
        else
        {
            rectTransform.DOScale(oriLocalScale, 0.1f);
        }
    }

    protected virtual void OnReleasedSecondary()
    {
    }

	public virtual void OnTap()
	{
		
	}

	public virtual void OnPointerEnter( BaseEventData eventData ) 
	{
		Selectable selectable = GetComponent<Selectable>();
		// The icon is focused only when the focus utility asks for focus on hover and the
		// Selectable is interactable.
		if( AppleTVFocusModeUtils.ForceFocusModeOnOver() == true && selectable.interactable == true )
		{
			forceFocusMode = true;
			EventSystem.current.SetSelectedGameObject( gameObject );
			OnPointerEnterSelect();
		}
	}

	public virtual void OnPointerExit( BaseEventData eventData ) 
	{
		forceFocusMode = false;
		// The deselect hook runs only when the utility returns true for this pointer and object.
		if( AppleTVFocusModeUtils.OnPointerExit( eventData as PointerEventData, gameObject ) == true )
			OnPointerExitDeselect();
	}

	protected virtual void OnPointerEnterSelect()
	{

	}

	protected virtual void OnPointerExitDeselect()
	{

	}
}
