/*
 * Adds focus-mode highlighting and event callbacks to a Button. Each frame, Update checks whether
 * focus-mode navigation is on, either globally or forced by pointer hover. On a change, it shows
 * or hides the selectedVisualsGraphic objects, optionally with heartbeat tweens kept so
 * DisableVisuals can kill them. Select, deselect, submit and cancel events raise the matching
 * Action fields, and OnSelect also plays a selection sound. When axis navigation lands on a
 * non-interactable element, selection is redirected along the jumpToIfNotInteractable chain at the
 * end of the frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

[RequireComponent(typeof(Button))]
public class UIElementEventsHandler : MonoBehaviour, ISubmitHandler, ISelectHandler, IDeselectHandler, ICancelHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Action onSubmit;
    public Action onSelect;
    public Action onDeselect;
    public Action onCancel;
    public Action<PointerEventData> onPointerEnter;

    public List<GameObject> selectedVisualsGraphic;

    /// <summary>
    /// When true, EnableVisuals starts a heartbeat tween on every visual that has an Image.
    /// </summary>
    public bool heartbeatInFocusMode;
    /// <summary>
    /// Filled by EnableVisuals; DisableVisuals kills every tween in it and clears it.
    /// </summary>
    private List<Tween> selectedTweeners;

    private Button buttonToListen;
    /// <summary>
    /// The focus-mode state Update last acted on, so visuals only change when that state flips.
    /// </summary>
    private bool focusModeActive;
    private Selectable m_Selectable;
    /// <summary>
    /// Set on pointer enter when hover forces focus mode; cleared on every pointer exit.
    /// </summary>
    private bool forceFocusMode;
    /// <summary>
    /// The selection as of this component's last Update. It stops SkipNotInteractableElement from
    /// jumping straight back to the element selected just before.
    /// </summary>
    private GameObject lastSelectedGameObject;

    public Button jumpToIfNotInteractable;

    private void Awake()
    {
        m_Selectable = GetComponent<Selectable>();
        selectedTweeners = new List<Tween>();
    }

    void Start () {
        buttonToListen = GetComponent<Button>();
    }
	
    void Update()
    {
        // Recorded before the early return, so it stays current every frame.
        lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
	    
        bool focusModeIsActive = (AppleTVFocusModeUtils.useFocusModeNavigation || forceFocusMode);
        if (focusModeActive == focusModeIsActive)
        {
            return;
        }

        focusModeActive = focusModeIsActive;
            
        // The state is updated before this check, so it stays right even with no visuals list.
        if (selectedVisualsGraphic == null)
        {
            return;
        }

        if (focusModeActive && EventSystem.current.currentSelectedGameObject == gameObject)
        {
            EnableVisuals();
        }
        else
        {
            DisableVisuals();
        }
    }

    public void EnableVisuals()
    {
        foreach (GameObject selectedOption in selectedVisualsGraphic)
        {
            if (selectedOption == null)
            {
                continue;
            }

            selectedOption.SetActive(true);

            Image selectedOptionImage = selectedOption.GetComponent<Image>();
            if (selectedOptionImage != null && heartbeatInFocusMode)
            {
                selectedTweeners.Add(AppleTVFocusModeUtils.HeartbeatImage(selectedOptionImage));
            }
        }
    }

    public void DisableVisuals()
    {
        // Tweens are killed before the objects are hidden, so no heartbeat keeps running on an
        // inactive image.
        foreach (Tween selectedTween in selectedTweeners)
        {
            selectedTween.Kill();
        }
            
        selectedTweeners.Clear();
            
        foreach (GameObject selectedOption in selectedVisualsGraphic)
        {
            if (selectedOption != null)
            {
                selectedOption.SetActive(false);
            }
        }
    }

    public void OnSelect(BaseEventData eventData) 
	{
		// A redirected selection gets no sound, visuals or callback for this element.
		if (SkipNotInteractableElement(eventData))
			return;

	    AppleTVFocusModeUtils.PlaySelectedSound(gameObject);
        if (focusModeActive)
        {
            EnableVisuals();
        }

        // notify!
        if (eventData is AxisEventData)
        {
            if (onSelect != null)
                onSelect();
        }
    }

    public void OnDeselect(BaseEventData eventData) 
    {
        DisableVisuals();

        // notify!
        if (onDeselect != null)
            onDeselect();
    }

    public void OnSubmit(BaseEventData eventData) 
    {
        // notify!
        if (onSubmit != null)
            onSubmit();
        
        // Only the first of the pointer-down sound events is played.
        EventSounds evS = GetComponent<EventSounds>();
        if (evS != null && evS.unityPointerDownSound != null && evS.unityPointerDownSound.SoundEvents != null &&
            evS.unityPointerDownSound.SoundEvents.Count > 0)
        {
            MasterAudio.PlaySound(evS.unityPointerDownSound.SoundEvents[0].soundType);
        }
    }

    public void OnCancel(BaseEventData eventData) 
    {
        // notify!
        if (onCancel != null)
            onCancel();
    }

    public bool SkipNotInteractableElement(BaseEventData evData)
	{

		// Pointer and scripted selections are never redirected, nor are selections of interactable
		// elements.
		if (!(evData is AxisEventData))
			return false;

		if (m_Selectable.interactable)
			return false;

		Selectable next = jumpToIfNotInteractable;
		// Follows the jumpToIfNotInteractable chain past inactive or non-interactable targets. A
		// chain that loops back on itself ends with no target.
		HashSet<Selectable> visited = new HashSet<Selectable>();
		while (next != null && (!next.gameObject.activeInHierarchy || !next.interactable))
		{
			if (!visited.Add(next))
			{
				next = null;
				break;
			}
			// A target without this handler ends the chain with no target.
			next = next.gameObject.GetComponent<UIElementEventsHandler>()?.jumpToIfNotInteractable;
		}


        // The selection is cleared at once, and the new target is selected at the end of the
        // frame.
        EventSystem.current.SetSelectedGameObject(null);

        // If the target is the element selected just before, the first selected object is used
        // instead, unless none is set. A missing target also falls back to it.
        if (next != null && (next.gameObject != lastSelectedGameObject || EventSystem.current.firstSelectedGameObject == null))
        {
            StartCoroutine(DelaySelect(next));
        }
        else
        {
            StartCoroutine(DelaySelect(EventSystem.current.firstSelectedGameObject));
        }

		// True tells OnSelect to stop handling this selection.
		return true;
	}

	IEnumerator<WaitForEndOfFrame> DelaySelect(Selectable select)
	{
		yield return new WaitForEndOfFrame();
        // The target may have been deactivated while waiting a frame.
        if(select != null && select.gameObject.activeInHierarchy)
            select.Select();
        else
        {
            Debug.LogWarning("Please make sure your explicit navigation is configured correctly.");
        }
    }

    IEnumerator<WaitForEndOfFrame> DelaySelect(GameObject o)
    {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(o);
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover forces focus mode and takes the selection only for an interactable element.
        if (AppleTVFocusModeUtils.ForceFocusModeOnOver() && m_Selectable.interactable)
        {
            forceFocusMode = true;
            EventSystem.current.SetSelectedGameObject(gameObject);
            EnableVisuals();
        }

        if (onPointerEnter != null)
            onPointerEnter(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        forceFocusMode = false;
        // Visuals are hidden only when the shared exit check agrees; forceFocusMode is cleared
        // regardless.
        if (AppleTVFocusModeUtils.OnPointerExit(eventData, gameObject))
        {
            DisableVisuals();
        }
    }
}
