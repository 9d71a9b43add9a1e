/*
 * Drives a two-press end-turn button. The first accepted press swaps firstIcon for secondIcon and
 * plays firstSound. The second press calls Stage.instance.EndTurnByUser and plays secondSound.
 * Fight events feed it state: a unit activity blocks presses until it ends, and FightEndTurn
 * restores the first icon. Update keeps the frameSelected outline and its heartbeat tween in step
 * with focus-mode navigation, and turns the "EndTurn" input button into a selection plus a press.
 * Losing focus stops the heartbeat and also cancels a pending confirmation.
 */
using DG.Tweening;
using Elrizo.Legends;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Elrizo.Legends.Utils;
using DarkTonic.MasterAudio;


public class EndTurn : MonoBehaviour
{
    public Transform firstIcon;
    public Transform secondIcon;

    [SoundGroup]
    public string firstSound;
    [SoundGroup]
    public string secondSound;

    private float startTime;

    public EndTurnClassIcon classIcon;

    public Image frameSelected;
    
    private Selectable selectable;
    private bool interactable;
    private bool showDisabled;
    private bool startMonitoring;
    private bool forceFocusMode;
    /// <summary>
    /// Running pulse tween on frameSelected, kept so it can be killed before a new one starts or
    /// when focus is lost.
    /// </summary>
    private DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> _heartbeat;

    /// <summary>
    /// Reports true only when the local flag and the Selectable component are both enabled.
    /// </summary>
    public bool Interactable
    {
        get { return interactable && selectable.interactable; }
        set { interactable = value; }
    }

    /// <summary>
    /// These subscriptions pair with the removals in OnDisable, so a disabled button receives no
    /// fight events.
    /// </summary>
    public void OnEnable()
    {
        Events.instance.AddListener<FightStartedEvent>(FightStartedEventHandler);
        Events.instance.AddListener<UnitStartedActivity>(UnitStartedSkillHandler);
        Events.instance.AddListener<UnitEndedActivity>(UnitEndedSkillHandler);
        Events.instance.AddListener<FightEndTurn>(FightEndTurnHandler);
    }

    private void FightStartedEventHandler(FightStartedEvent theEvent)
    {
        startTime = Time.time;
        startMonitoring = true;
    }


    public void OnDisable()
    {
        Events.instance.RemoveListener<FightStartedEvent>(FightStartedEventHandler);
        Events.instance.RemoveListener<UnitStartedActivity>(UnitStartedSkillHandler);
        Events.instance.RemoveListener<UnitEndedActivity>(UnitEndedSkillHandler);
        Events.instance.RemoveListener<FightEndTurn>(FightEndTurnHandler);
    }

    private void FightEndTurnHandler(FightEndTurn theEvent)
    {
        Reset();
    }


    /// <summary>
    /// showDisabled stays true from a unit's activity start until its end, and OnEndTurnClick
    /// ignores presses in between.
    /// </summary>
    public void UnitStartedSkillHandler(UnitStartedActivity theEvent)
    {
        showDisabled = true;
    }

    private void UnitEndedSkillHandler(UnitEndedActivity theEvent)
    {
        showDisabled = false;
    }

    void Start()
    {
        secondIcon.gameObject.SetActive(false);
        selectable = GetComponent<Selectable>();
        // Seeds the local flag from the component, so Interactable starts out matching the
        // component's own setting.
        interactable = selectable.interactable;
    }

    /// <summary>
    /// Input is dropped while the unit controller rejects input, a unit activity runs, or the power
    /// bars are tweening or hiding the HUD. Otherwise, if the first icon is active, this press only
    /// arms the button. A later press with secondIcon showing ends the turn.
    /// </summary>
    public void OnEndTurnClick()
    {
        if (!Stage.instance.unitController.CanAcceptInput)
            return;
        if (showDisabled)
            return;
        if (MonoSingleton<PowerBarsVisibility>.Instance.barTweening)
            return;
        if (MonoSingleton<PowerBarsVisibility>.Instance.hidingHUD)
            return;
        
        if (firstIcon.gameObject.activeSelf)
        {
            firstIcon.gameObject.SetActive(false);
            secondIcon.gameObject.SetActive(true);

            MasterAudio.PlaySound(firstSound);

        }
        else
        {
            Stage.instance.EndTurnByUser();
            MasterAudio.PlaySound(secondSound);
        }
    }

    void Update()
    { 
        bool useFocusModeNavigation = AppleTVFocusModeUtils.useFocusModeNavigation || forceFocusMode;
        // Acts only when the focus-mode state differs from the outline's current state, so the
        // heartbeat is started or stopped once per change rather than every frame. Turning focus
        // mode on starts the pulse only if this button already holds the selection.
        if (frameSelected != null && useFocusModeNavigation != frameSelected.enabled)
        {
            frameSelected.enabled = useFocusModeNavigation;
            if(frameSelected.enabled)
            {
                if (EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    StartHeartbeat();
                }
                else
                {
                    StopHeartbeat();
                }
            }
            else
            {
                StopHeartbeat();
            }
        }

        

        // The dedicated button first moves the selection here when needed and then presses. Each
        // use of it therefore behaves like a click on the focused button, including the two-step
        // confirmation.
        if (Input.GetButtonDown("EndTurn"))
        {
            if (Interactable)
            {
                if(EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    OnEndTurnClick();
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(gameObject);
                    OnEndTurnClick();
                }
            }
        }
    }
    

    /// <summary>
    /// Called on FightEndTurn to drop any armed state, so each turn starts with the first icon.
    /// </summary>
    public void Reset()
    {
        firstIcon.gameObject.SetActive(true);
        secondIcon.gameObject.SetActive(false);
    }

    public void OnUISelect(BaseEventData eventData)
    {
        StartHeartbeat();
        AppleTVFocusModeUtils.PlaySelectedSound(gameObject);
    }

    private void StartHeartbeat()
    {
        // Killing any existing tween first keeps at most one pulse running, and no new one starts
        // unless the outline is enabled.
        if (_heartbeat != null)
        {
            _heartbeat.Kill();
        }
        if (frameSelected != null && frameSelected.enabled)
        {
            _heartbeat = AppleTVFocusModeUtils.HeartbeatImage(frameSelected);
        }
    }
    private void StopHeartbeat()
    {
        if (_heartbeat != null)
        {
            _heartbeat.Kill();
            _heartbeat = null;
        }
        AppleTVFocusModeUtils.HeartbeatDisable(frameSelected);

        // Reverting the icons here means a deselection or pointer exit cancels an armed end turn.
        // The next press then arms again instead of ending the turn.
        if (!firstIcon.gameObject.activeSelf)
        {
            firstIcon.gameObject.SetActive(true);
            secondIcon.gameObject.SetActive(false);
        }
    }

    public void OnUIDeselect(BaseEventData eventData)
    {
        StopHeartbeat();
    }


    public void OnPointerEnter(BaseEventData eventData)
    {
        // forceFocusMode makes Update treat focus mode as on while the pointer hovers, which keeps
        // the outline visible.
        if(AppleTVFocusModeUtils.ForceFocusModeOnOver() && Interactable)
        {
            forceFocusMode = true;
            EventSystem.current.SetSelectedGameObject(gameObject);
            StartHeartbeat();
        }
    }

    public void OnPointerExit(BaseEventData eventData)
    {
        forceFocusMode = false;
        // The flag clears on every exit, but the pulse stops only when the helper says the exit
        // should drop focus.
        if (AppleTVFocusModeUtils.OnPointerExit(eventData as PointerEventData, gameObject))
        {
            StopHeartbeat();
        }
    }
}
