/*
 * Gives a UI button a shrink-on-press animation and, in focus mode, a pulsing "heartbeat"
 * highlight while it is selected. Awake saves the Selectable's original colors and sprite state
 * once, on a child marker object, so a later Awake on the same object reads those values rather
 * than ones InitFocusMode has already stripped. Update tracks the focus-mode flag (global, or
 * forced by hovering) and reruns InitFocusMode. That method either removes the selected color and
 * sprite, or restores them and prepares a pulse: a color-tint tween, or a hidden child Image
 * carrying the selected sprite. Select, deselect and pointer events then start and stop that
 * pulse.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonStatesBehavior : MonoBehaviour, IPointerUpHandler, IEventSystemHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, ISubmitHandler, ISelectHandler, IDeselectHandler, ICancelHandler, IMoveHandler
{
	/// <summary>
	/// Rest scale used instead of buttonRectVisual's own scale only when overrideLocalScale is
	/// true.
	/// </summary>
	public Vector2 localScale = Vector2.one;

	/// <summary>
	/// When set, this callback replaces the default press scale tween rather than running alongside
	/// it.
	/// </summary>
	public Action onPointerDown;

	public Action onPointerUp;

	public Action onPointerExit;

	public bool loseSelectionWhenCancelButtonIsPressed = true;

	public RectTransform buttonRectVisual;

	/// <summary>
	/// Rest scale fixed in Start; press, release and exit tweens all scale relative to it.
	/// </summary>
	private Vector2 buttonScale;

	private UINavController navController;

	public bool overrideLocalScale;

	/// <summary>
	/// Child Image that pulses for SpriteSwap buttons; it stays null for color-tint buttons.
	/// </summary>
	private GameObject innerHeartbeat;

	/// <summary>
	/// Non-null marks a color-tint heartbeat, which makes Start/StopHeartbeat enable or disable the
	/// target image.
	/// </summary>
	private Tweener colorTintTweener;

	/// <summary>
	/// Non-null only while the sprite pulse runs, so Update can detect a selection lost without a
	/// deselect event.
	/// </summary>
	private Tweener spriteSwapTweener;

	private bool focusModeActive;

	private ColorBlock initialColorBlock;

	private SpriteState initialSpriteState;

	private const string heartbeatId = "_ButtonStatesBehavior_InnerHeartbeat";

	private const string initMarkerId = "_ButtonStatesBehavior_InitMarker";

	/// <summary>
	/// Set while the pointer hovers with ForceFocusModeOnOver, cleared on pointer exit.
	/// </summary>
	private bool forceFocusMode;

	private UIToggleButtonStatusImages uiToggle;

	private void Awake()
	{
		uiToggle = GetComponent<UIToggleButtonStatusImages>();
		Selectable component = GetComponent<Selectable>();
		if (!(component == null))
		{
			Transform transform = base.gameObject.transform.Find("_ButtonStatesBehavior_InitMarker");
			if (transform != null)
			{
				ButtonStatesBehaviorMarker component2 = transform.GetComponent<ButtonStatesBehaviorMarker>();
				// A marker already exists, so its saved values are used rather than the
				// Selectable's possibly modified current ones.
				initialColorBlock = CopyColorBlock(component2.initialColorBlock);
				initialSpriteState = CopySpriteState(component2.initialSpriteState);
			}
			else
			{
				initialColorBlock = CopyColorBlock(component.colors);
				initialSpriteState = CopySpriteState(component.spriteState);
				// The marker is parented under this button so the transform.Find above locates it
				// next time.
				GameObject gameObject = new GameObject
				{
					name = "_ButtonStatesBehavior_InitMarker"
				};
				ButtonStatesBehaviorMarker buttonStatesBehaviorMarker = gameObject.AddComponent<ButtonStatesBehaviorMarker>();
				buttonStatesBehaviorMarker.initialColorBlock = CopyColorBlock(component.colors);
				buttonStatesBehaviorMarker.initialSpriteState = CopySpriteState(component.spriteState);
				gameObject.transform.SetParent(base.transform, worldPositionStays: false);
			}
			// focusModeActive is still false here, so this first call strips the selected color or
			// sprite.
			InitFocusMode(focusModeActive);
		}
	}

	private void Start()
	{
		navController = UnityEngine.Object.FindObjectOfType<UINavController>();
		if (buttonRectVisual == null)
		{
			buttonRectVisual = GetComponent<RectTransform>();
		}
		// Example: with override off and a rest scale of (2,2), a press shrinks the button to
		// about (1.82,1.82).
		buttonScale = (overrideLocalScale ? localScale : ((Vector2)buttonRectVisual.localScale));
		if (innerHeartbeat != null && EventSystem.current.currentSelectedGameObject == base.gameObject)
		{
			StartHeartbeat();
		}
	}

	private void Update()
	{
		bool flag = AppleTVFocusModeUtils.useFocusModeNavigation || forceFocusMode;
		if (focusModeActive != flag)
		{
			focusModeActive = flag;
			InitFocusMode(focusModeActive);
		}
		// Covers selection moving elsewhere while the sprite pulse is running.
		if (innerHeartbeat != null && spriteSwapTweener != null && EventSystem.current.currentSelectedGameObject != base.gameObject)
		{
			OnDeselect(null);
		}
	}

	private void LateUpdate()
	{
		if (innerHeartbeat != null && spriteSwapTweener != null && uiToggle != null)
		{
			// Runs after Update so the pulse shows the toggle's current selected sprite even if it
			// changed this frame.
			innerHeartbeat.GetComponent<Image>().sprite = uiToggle.SelectedSprite;
		}
	}

	private void InitFocusMode(bool active)
	{
		Selectable component = GetComponent<Selectable>();
		if (component == null)
		{
			return;
		}
		Transform transform = base.gameObject.transform.Find("_ButtonStatesBehavior_InnerHeartbeat");
		// The body runs when there is no UIElementEventsHandler, or when the transition is None.
		if (!(GetComponent<UIElementEventsHandler>() != null) || !(component != null) || component.transition == Selectable.Transition.None)
		{
			if (!active)
			{
				if (component.transition == Selectable.Transition.ColorTint)
				{
					RemoveSelectedColor(component);
				}
				else if (component.transition == Selectable.Transition.SpriteSwap)
				{
					RemoveSelectedSprite(component);
				}
				if (transform != null)
				{
					transform.gameObject.SetActive(value: false);
				}
			}
			else
			{
				if (transform != null)
				{
					// Reuses a heartbeat child created on an earlier activation rather than
					// building a second one.
					innerHeartbeat = transform.gameObject;
					transform.gameObject.SetActive(value: true);
				}
				else
				{
					// The saved values go back first so the tween or the new child picks up the
					// real selected color or sprite.
					RestoreSelectedColor(component);
					RestoreSelectedSprite(component);
					if (component.transition == Selectable.Transition.ColorTint && colorTintTweener == null)
					{
						colorTintTweener = AppleTVFocusModeUtils.HeartbeatSelectable(component);
					}
					else if (component.targetGraphic != null && component.transition == Selectable.Transition.SpriteSwap && component.spriteState.selectedSprite != null)
					{
						// The child stretches to fill the button (full anchors, zero sizeDelta),
						// is drawn first so it sits behind other children, and stays invisible at
						// alpha 0 until StartHeartbeat.
						GameObject gameObject = new GameObject();
						gameObject.name = "_ButtonStatesBehavior_InnerHeartbeat";
						CanvasGroup canvasGroup = gameObject.AddComponent<CanvasGroup>();
						canvasGroup.alpha = 0f;
						Image image = gameObject.AddComponent<Image>();
						image.sprite = component.spriteState.selectedSprite;
						Image component2 = GetComponent<Image>();
						if (component2 != null)
						{
							image.type = component2.type;
						}
						RectTransform component3 = gameObject.GetComponent<RectTransform>();
						component3.SetParent(base.transform, worldPositionStays: false);
						component3.SetAsFirstSibling();
						component3.localScale = Vector3.one;
						component3.anchorMax = new Vector2(1f, 1f);
						component3.anchorMin = new Vector2(0f, 0f);
						component3.anchoredPosition = new Vector2(0f, 0f);
						component3.sizeDelta = new Vector2(0f, 0f);
						innerHeartbeat = gameObject;
						// The Selectable's own swap no longer shows the selected sprite; the
						// pulsing child shows it instead.
						RemoveSelectedSprite(component);
					}
				}
				if (innerHeartbeat != null && EventSystem.current.currentSelectedGameObject == base.gameObject)
				{
					StartHeartbeat();
				}
			}
		}
	}

	private void StartHeartbeat()
	{
		if (colorTintTweener != null)
		{
			Image component = GetComponent<Selectable>()?.targetGraphic.GetComponent<Image>();
			if (component != null)
			{
				component.enabled = true;
			}
		}
		if (!(innerHeartbeat == null))
		{
			// Any running pulse is killed before a new one starts so two tweens never drive the
			// same image.
			innerHeartbeat.GetComponent<CanvasGroup>().alpha = 1f;
			if (spriteSwapTweener != null)
			{
				spriteSwapTweener.Kill();
			}
			spriteSwapTweener = AppleTVFocusModeUtils.HeartbeatImage(innerHeartbeat.GetComponent<Image>());
		}
	}

	private ColorBlock CopyColorBlock(ColorBlock src)
	{
		Func<Color, Color> func = (Color c) => new Color(c.r, c.g, c.b, c.a);
		return new ColorBlock
		{
			normalColor = func(src.normalColor),
			highlightedColor = func(src.highlightedColor),
			pressedColor = func(src.pressedColor),
			selectedColor = func(src.selectedColor),
			disabledColor = func(src.disabledColor),
			colorMultiplier = src.colorMultiplier
		};
	}

	private void RestoreSelectedColor(Selectable sel)
	{
		sel.colors = CopyColorBlock(initialColorBlock);
	}

	private void RemoveSelectedColor(Selectable sel)
	{
		// Only selectedColor changes, to fully transparent black; the other colors and the
		// multiplier are kept.
		sel.colors = new ColorBlock
		{
			normalColor = sel.colors.normalColor,
			highlightedColor = sel.colors.highlightedColor,
			pressedColor = sel.colors.pressedColor,
			selectedColor = new Color(0f, 0f, 0f, 0f),
			disabledColor = sel.colors.disabledColor,
			colorMultiplier = sel.colors.colorMultiplier
		};
	}

	private SpriteState CopySpriteState(SpriteState src)
	{
		return new SpriteState
		{
			pressedSprite = src.pressedSprite,
			disabledSprite = src.disabledSprite,
			selectedSprite = src.selectedSprite,
			highlightedSprite = src.highlightedSprite
		};
	}

	private void RestoreSelectedSprite(Selectable sel)
	{
		sel.spriteState = CopySpriteState(initialSpriteState);
	}

	private void RemoveSelectedSprite(Selectable sel)
	{
		// Only selectedSprite is cleared; the other sprites are kept.
		sel.spriteState = new SpriteState
		{
			pressedSprite = sel.spriteState.pressedSprite,
			disabledSprite = sel.spriteState.disabledSprite,
			selectedSprite = null,
			highlightedSprite = sel.spriteState.highlightedSprite
		};
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (onPointerDown != null)
		{
			onPointerDown();
		}
		else
		{
			// Shrinks in 0.07 s to rest scale / 1.1, e.g. (1,1) to about (0.91,0.91); independent
			// update keeps it running when time scale is 0.
			buttonRectVisual.DOScale(new Vector3(buttonScale.x, buttonScale.y, 1f) / 1.1f, 0.07f).SetUpdate(UpdateType.Normal, isIndependentUpdate: true);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (onPointerUp != null)
		{
			onPointerUp();
		}
		else
		{
			buttonRectVisual.DOScale(new Vector3(buttonScale.x, buttonScale.y, 1f), 0.1f).SetUpdate(UpdateType.Normal, isIndependentUpdate: true);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		UIElementEventsHandler component = GetComponent<UIElementEventsHandler>();
		if (AppleTVFocusModeUtils.ForceFocusModeOnOver())
		{
			Selectable component2 = GetComponent<Selectable>();
			// Hover selects the button and starts its pulse only for an interactable Selectable
			// that has a transition and no UIElementEventsHandler.
			if (component == null && component2 != null && component2.interactable && component2.transition != Selectable.Transition.None)
			{
				forceFocusMode = true;
				EventSystem.current.SetSelectedGameObject(base.gameObject);
				StartHeartbeat();
			}
		}
		// With a UIElementEventsHandler present, the tooltip call below is skipped.
		if ((bool)component)
		{
			return;
		}
		TooltipContentAndVisibilityController component3 = GetComponent<TooltipContentAndVisibilityController>();
		if ((bool)component3)
		{
			MonoSingleton<TooltipManager>.Instance.OnMouseOver(component3, false);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		forceFocusMode = false;
		// The pulse stops only when AppleTVFocusModeUtils.OnPointerExit reports true for this
		// object.
		if (GetComponent<UIElementEventsHandler>() == null && AppleTVFocusModeUtils.OnPointerExit(eventData, base.gameObject))
		{
			StopHeartbeat();
		}
		if (onPointerExit != null)
		{
			onPointerExit();
		}
		else
		{
			buttonRectVisual.DOScale(new Vector3(buttonScale.x, buttonScale.y, 1f), 0.1f).SetUpdate(UpdateType.Normal, isIndependentUpdate: true);
		}
	}

	public void OnSubmit(BaseEventData eventData)
	{
		AnimDownAndUp();
		EventSounds component = GetComponent<EventSounds>();
		// Plays the first configured pointer-down sound, so keyboard or pad submit sounds like a
		// tap.
		if (component != null && component.unityPointerDownSound != null && component.unityPointerDownSound.SoundEvents != null && component.unityPointerDownSound.SoundEvents.Count > 0)
		{
			MasterAudio.PlaySound(component.unityPointerDownSound.SoundEvents[0].soundType);
		}
	}

	public Tweener AnimDownAndUp()
	{
		// This scales the component's own RectTransform from its current scale, not
		// buttonRectVisual or buttonScale.
		RectTransform buttonRectVisual = GetComponent<RectTransform>();
		// Shrink and return are one yoyo tween, so completing it first puts the button back at its
		// rest scale on rapid submits, even mid-shrink.
		buttonRectVisual.DOKill(complete: true);
		Vector3 buttonScale = buttonRectVisual.localScale;
		// Two yoyo loops: 0.07 s down to scale / 1.1, then 0.07 s back.
		return buttonRectVisual.DOScale(buttonScale / 1.1f, 0.07f).SetLoops(2, LoopType.Yoyo).SetUpdate(UpdateType.Normal, isIndependentUpdate: true);
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (GetComponent<UIElementEventsHandler>() == null)
		{
			Selectable component = GetComponent<Selectable>();
			// Navigating onto a non-interactable button passes selection on to the next Selectable
			// in the same direction.
			if (eventData is AxisEventData axisEventData && component != null && !component.interactable)
			{
				Selectable selectable = component.FindSelectable(axisEventData.moveVector);
				if (selectable != null)
				{
					// The selection change waits until the end of the frame instead of happening
					// inside this select callback.
					StartCoroutine(DelaySelect(selectable));
				}
				return;
			}
			AppleTVFocusModeUtils.PlaySelectedSound(base.gameObject);
		}
		// Runs with or without a UIElementEventsHandler; only the sound above depends on it.
		StartHeartbeat();
		if (navController != null)
		{
			navController.OnSelectEvent(base.gameObject, eventData);
		}
	}

	private IEnumerator DelaySelect(Selectable select)
	{
		yield return new WaitForEndOfFrame();
		// The target may have been destroyed during the wait.
		if (select != null)
		{
			select.Select();
		}
	}

	public void OnDeselect(BaseEventData eventData)
	{
		StopHeartbeat();
	}

	private void StopHeartbeat()
	{
		if (innerHeartbeat != null)
		{
			// The child is hidden, not destroyed, so StartHeartbeat can show it again.
			innerHeartbeat.GetComponent<CanvasGroup>().alpha = 0f;
		}
		if (spriteSwapTweener != null)
		{
			spriteSwapTweener.Kill();
			spriteSwapTweener = null;
		}
		if (colorTintTweener != null)
		{
			Image component = GetComponent<Selectable>()?.targetGraphic.GetComponent<Image>();
			if (component != null)
			{
				component.enabled = false;
			}
		}
	}

	public void OnCancel(BaseEventData eventData)
	{
		// Starts at the parent so this object's own OnCancel is not called again by the hierarchy
		// walk.
		ExecuteEvents.ExecuteHierarchy(base.transform.parent.gameObject, eventData, ExecuteEvents.cancelHandler);
	}

	public void OnMove(AxisEventData eventData)
	{
		if (navController != null)
		{
			navController.OnMoveEvent(base.gameObject, eventData);
		}
	}
}
