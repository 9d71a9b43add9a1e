/*
 * Drives gamepad and remote navigation on the fight screen by working out a NavState each frame
 * and switching which UI groups can take input. Update watches the focus-mode flag. While that
 * flag is off the state stays DISABLED and only Cancel is handled. Otherwise UpdateState asks
 * GetState for the state; on a change, ChangeState sets interactable flags from enableGroups, then
 * SelectForState picks an object for the EventSystem. Show and hide callbacks keep visibleObjects
 * current, and the selection seen in each state is remembered so HUD can return to a portrait.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

using Elrizo.Legends;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.View.Metagame.Screens.Arena;

public class UIFightNavController : UINavController
{
	/// <summary>
	/// Every value keys an entry in enableGroups, and ChangeState indexes that dictionary directly,
	/// so a value without an entry throws KeyNotFoundException.
	/// </summary>
	public enum NavState
	{
		NONE,
		DISABLED,
		DEFAULT,
		BUSY,
		CINEMATIC,
		COMIC,
		HUD,
		OPTIONS,
		TUTORIAL,
		UNIT_INFO,
	};

	/// <summary>
	/// The state applied on an earlier frame; GetState reads it to decide what Pause and Cancel do.
	/// </summary>
	private NavState lastState;

	/// <summary>
	/// Filled by UpdateState with the last selection seen in each state; only the HUD case of
	/// SelectForState reads it back.
	/// </summary>
	private Dictionary<NavState, GameObject> lastSelectedForState;
	private bool focusModeActive = false;

	/// <summary>
	/// Used only to notice when the EventSystem selection has changed.
	/// </summary>
	private GameObject lastSelected;
	private GameObject defaultSelectedObject;

	private List<MonoBehaviour> allGroups;
	private Dictionary<NavState, List<MonoBehaviour>> enableGroups;
	/// <summary>
	/// Kept by OnObjectShown and OnObjectHidden; a duplicate Add stays listed until it is removed
	/// once per add.
	/// </summary>
	private List<GameObject> visibleObjects;

	UIFightNavProxy uiFight;
	UIOptions       uiOptions;
	SkillsBar       uiSkills;
	InitiativeBar   uiInitiative;
	UnitDetailWindow uiUnitInfo;
	EndTurn         uiEndTurn;
	CinematicManagerComponent uiCinematic;
    UIArenaDiversifierBar uiDiversifiers;
    PortraitInitiativeEncounterModifiers uiEncounterModifiers;

	public NavState State
	{
		get{ return lastState; }
	}

	private void Awake()
	{
		lastSelectedForState = new Dictionary<NavState, GameObject>();
		visibleObjects = new List<GameObject>();
	}

	void Start()
	{
		InitData();
		InitFocusMode( focusModeActive );
	}

	void Update()
	{
		if( focusModeActive != AppleTVFocusModeUtils.useFocusModeNavigation )
		{
			focusModeActive = AppleTVFocusModeUtils.useFocusModeNavigation;
			InitFocusMode( focusModeActive );
		}

		if( lastState == NavState.DISABLED )
        {
            if( Input.GetButtonDown("Cancel") )
                SelectForState( NavState.OPTIONS );
            return;
		}
		
		UpdateState();
	}

	private void OnEnable()
	{
		Elrizo.Legends.Events.instance.AddListener<FightStartTurn>( FightStartTurnHandler );
	}

	private void OnDisable()
	{
		Elrizo.Legends.Events.instance.RemoveListener<FightStartTurn>( FightStartTurnHandler );
	}

	/// <summary>
	/// Active mode sets NONE without applying it, so the next UpdateState sees a change. Inactive
	/// mode applies DISABLED at once, which leaves every group but uiFight interactable.
	/// ChangeState needs allGroups, so InitData must run first, as Start does.
	/// </summary>
	private void InitFocusMode( bool active )
	{
		if( active )
			lastState = NavState.NONE;
		else
		{
			lastState = NavState.DISABLED;
			ChangeState( lastState, lastState );
		}

		if( uiFight != null )
			uiFight.InitFocusMode( active );
	}
	
	private void InitData()
	{

		uiFight         = FindObjectOfType<UIFightNavProxy>();
		uiOptions       = FindObjectOfType<UIOptions>();
		uiSkills        = FindObjectOfType<SkillsBar>();
		uiInitiative    = FindObjectOfType<InitiativeBar>();
		uiUnitInfo      = FindObjectOfType<UnitDetailWindow>();
		uiEndTurn       = FindObjectOfType<EndTurn>();
        uiCinematic     = FindObjectOfType<CinematicManagerComponent>();
        uiDiversifiers  = FindObjectOfType<UIArenaDiversifierBar>();
        uiEncounterModifiers  = FindObjectOfType<PortraitInitiativeEncounterModifiers>();

        // Read before the null check below, so a missing UIFightNavProxy throws here instead of
        // being logged.
        defaultSelectedObject = uiFight.gameObject;
		
		// uiEncounterModifiers is left out, so ChangeState never changes its interactable flag.
		allGroups = new List<MonoBehaviour>
		{
			uiFight,
			uiOptions,
			uiSkills,
			uiInitiative,
			uiUnitInfo,
			uiEndTurn,
            uiCinematic,
            uiDiversifiers,
        };

		// A group absent from a state's list is made non-interactable, so the empty lists lock
		// every group except uiCinematic, which ChangeState skips.
		enableGroups = new Dictionary<NavState, List<MonoBehaviour>>()
		{
			{ NavState.DISABLED, allGroups.FindAll( o=>o != uiFight ) },
			{ NavState.NONE, new List<MonoBehaviour>{} },

			{ NavState.DEFAULT, new List<MonoBehaviour>
				{
					uiFight,
					uiSkills,
					uiInitiative,
					uiEndTurn,
                } 
			},
			{ NavState.HUD, new List<MonoBehaviour>
				{
					uiSkills,
					uiInitiative,
                    uiEndTurn,
                    uiDiversifiers,
				} 
			},

            { NavState.UNIT_INFO,   new List<MonoBehaviour>{ uiUnitInfo } },
            { NavState.OPTIONS,     new List<MonoBehaviour>{ uiOptions } },
            { NavState.CINEMATIC,   new List<MonoBehaviour>{ uiCinematic } },
            { NavState.BUSY,        new List<MonoBehaviour>{ } },
            { NavState.TUTORIAL,    new List<MonoBehaviour>{ } },
            { NavState.COMIC,       new List<MonoBehaviour>{ } },
        };

		for( int i=0; i < allGroups.Count; i++ )
		{
			if( allGroups[i] == null )
				Debug.LogError( string.Format( "UIFightNavController.Init: object reference not found for allGroups[{0}]. Must fix it!", i ) );
		}
	}

	/// <summary>
	/// Checks are ordered and the first match wins. For example, with the options window open while
	/// a cinematic runs, BUSY is returned and OPTIONS is never reached.
	/// </summary>
	private NavState GetState()
	{

        foreach( var go in visibleObjects )
        {
            if( go.GetComponentInChildren<TutorialNotificationController>() != null )
                return NavState.TUTORIAL;

            if( go.GetComponentInChildren<ComicController>() != null )
                return NavState.COMIC;
        }

        // A visible continue or skip button outranks a merely running cinematic, so those buttons
        // can get focus.
        if( uiCinematic.continueButton.activeSelf || uiCinematic.skipCinematicButton.activeSelf )
            return NavState.CINEMATIC;

		if( uiCinematic.isCinematicRunning )
			return NavState.BUSY;

        if( uiOptions.IsWindowOpen() )
            return NavState.OPTIONS;

		if( uiUnitInfo.content.gameObject.activeSelf )
			return NavState.UNIT_INFO;

        // GetButtonDown is true only on the frame of the press, so Pause flips DEFAULT and HUD
        // once per press.
        if( lastState == NavState.DEFAULT )
		{
			if( Input.GetButtonDown("Pause") )
				return NavState.HUD;

			if( Input.GetButtonDown("Cancel") )
				return NavState.OPTIONS; 
		}
		if( lastState == NavState.HUD )
		{
			if( Input.GetButtonDown("Pause") )
				return NavState.DEFAULT;

			if( Input.GetButtonDown("Cancel") )
				return NavState.OPTIONS;
		}
		if( lastState == NavState.NONE )
		{
			if( Input.GetButtonDown("Cancel") )
				return NavState.OPTIONS; 
		}

		// With no state chosen by input, the state follows the selection: any HUD element being
		// selected means HUD.
		GameObject currentSelectedObject = EventSystem.current.currentSelectedGameObject;

		if( uiEndTurn.gameObject == currentSelectedObject ||
			uiInitiative.transform.Find( "ShowLifeButton" ).gameObject == currentSelectedObject ||
			uiInitiative.transform.Find( "OptionsButton" ).gameObject == currentSelectedObject )
		{
			return NavState.HUD;
		}

		foreach( Transform t in uiSkills.skillsList )
		{
			if( t.gameObject == currentSelectedObject )
				return NavState.HUD;
		}

		foreach( var o in uiInitiative.portraits )
		{
			if( o.gameObject == currentSelectedObject )
				return NavState.HUD;
		}

        foreach( var o in uiDiversifiers.items )
        {
            if( o.gameObject == currentSelectedObject )
                return NavState.HUD;
        }

        // Catches Cancel in states without their own branch above, such as CINEMATIC or BUSY once
        // they end.
        if( Input.GetButtonDown("Cancel") )
            return NavState.OPTIONS;

        return NavState.DEFAULT;
	}

	/// <summary>
	/// prev is not read. A Button is also a Selectable, so the first check covers buttons; a
	/// CanvasGroup is the fallback for containers.
	/// </summary>
	private void ChangeState( NavState prev, NavState current )
	{
		foreach( MonoBehaviour m in allGroups )
		{
			bool enable = enableGroups[ current ].Contains( m );

			if( m == uiFight )
			{
				uiFight.gameObject.GetComponent<Selectable>().interactable = enable;
			}
			else if( m == uiCinematic )
			{
			}
			else
			{ 
				Button b = m.gameObject.GetComponent<Button>();
				if( b != null )
				{
					b.interactable = enable;
					continue;
				}

				Selectable s = m.gameObject.GetComponent<Selectable>();
				if( s != null )
				{
					s.interactable = enable;
					continue;
				}

				CanvasGroup g = m.gameObject.GetComponent<CanvasGroup>();
				if( g != null )
				{
					g.interactable = enable;
					continue;
				}

				Debug.LogError( string.Format( "UIFightNavController.ChangeState: could not set interactable to {0}", m ) );
			}
		}

		// The tutorial panel belongs to no group, so its CanvasGroup is unlocked directly.
		if( current == NavState.TUTORIAL )
		{			
			TutorialNotificationController tuto = FindObjectOfType<TutorialNotificationController>();
			CanvasGroup g = tuto?.GetComponent<CanvasGroup>();
			if( g != null )
				g.interactable = true;
		}
	}

	private void SelectForState( NavState state )
	{ 
		// An object counts as selectable only if it is active in the hierarchy and has a
		// Selectable that is currently interactable.
		System.Func<GameObject,bool> notSelectable = ( go) => 
		{
			return go == null ||
				   go.activeInHierarchy == false ||
				   go.GetComponent<Selectable>() == null ||
				   go.GetComponent<Selectable>().interactable == false;
		};

		GameObject next = null;

		GameObject last = lastSelectedForState.ContainsKey( state ) ? lastSelectedForState[state] : null;

		switch( state )
		{
			case NavState.DEFAULT:
			{
				next = uiFight.gameObject;
				break;
			}

			case NavState.HUD:
			{
				// Only a HUD entered by pressing Pause picks a target: the remembered portrait if
				// still usable, else the first skill. A HUD reached by selection leaves next null,
				// so the current selection is kept.
				if( Input.GetButtonDown("Pause") )
				{
					if( !notSelectable( last ) && last.GetComponent<PortraitInitiative>() != null )
					{
						next = last;
					}
					else if( uiSkills.skillsList.Count > 0 && uiSkills.skillsList[0] != null )
					{
						next = uiSkills.skillsList[0].gameObject;
					}
				}
				break;
			}

			case NavState.TUTORIAL:
			{
				foreach( var go in visibleObjects )
				{					
					TutorialNotificationController tuto = go.GetComponentInChildren<TutorialNotificationController>();
				
					if( tuto != null )
					{
						next = tuto.FirstSelected;
						break;
					}
				}
				break;
			}

			case NavState.UNIT_INFO:
			{
				next = uiUnitInfo.FirstSelected;
				break;
			}

			case NavState.OPTIONS:
			{
				// When the window is not open yet, it is opened through the stage controller. If
				// FirstSelected is not yet active, the check below skips selecting it.
				if (!uiOptions.IsWindowOpen())
				{
					StageControllerComponent stageControllerComponent = FindObjectOfType<StageControllerComponent>();

					if (stageControllerComponent != null)
					{
						stageControllerComponent.ShowOptions();
					}
				}
				next = uiOptions.FirstSelected;
				break;
			}

			case NavState.CINEMATIC:
			{
				next = uiCinematic.FirstSelected;
				break;
			}

			case NavState.COMIC:
			{
				// Comic screens handle their own selection, so nothing is selected.
				return;
			}

			case NavState.NONE:
			case NavState.BUSY:
				return;
		}

		// A null or locked target leaves the current selection as it is.
		if( !notSelectable( next ) )
		{
			Debug.Log( string.Format( "UIFightNavController: selecting object {0}", next ) );
			EventSystem.current.SetSelectedGameObject( next );
		}
	}

	/// <summary>
	/// ChangeState runs before SelectForState so the interactable flags that notSelectable checks
	/// are already updated for the new state.
	/// </summary>
	private void UpdateState()
	{
		NavState current = GetState();

		if( current != lastState )
		{
			Debug.Log( string.Format( "UIFightNavController: changing state from {0} to {1}", lastState, current ) );
			ChangeState( lastState, current );
			SelectForState( current ); 
			lastState = current;
		}

		GameObject currentObject = EventSystem.current.currentSelectedGameObject;

		// A null selection is not recorded, so clicking empty space keeps the remembered object
		// for the state.
		if( lastSelected != currentObject && currentObject != null )
		{
			lastSelected = currentObject;
			lastSelectedForState[current] = currentObject;
		}
	}

	/// <summary>
	/// Ignored while a cinematic runs. On a human-controlled good-side turn during a fight (or
	/// under the take-over cheat), moving focus from HUD to the grid makes the next GetState fall
	/// through to DEFAULT.
	/// </summary>
	private void FightStartTurnHandler( FightStartTurn e )
	{
		if( uiFight == null || ( uiCinematic != null && uiCinematic.isCinematicRunning ) )
			return;

		if ((Stage.instance.initiative.ActiveUnit.unitGroup == UnitGroup.GoodSide
			|| Stage.TakeOverAICheat)
			&& !Stage.instance.initiative.ActiveUnit.isAI
			&& Stage.instance.isFighting)
		{
			uiFight.ResetLastHex();

			if (lastState == NavState.HUD)
			{
				EventSystem.current.SetSelectedGameObject(uiFight.gameObject);
			}
		}
	}

	public override void SelectDefaultObject()
	{
		EventSystem.current.SetSelectedGameObject( defaultSelectedObject );
	}

	public override void OnSelectEvent( GameObject obj, BaseEventData eventData )
	{
		base.OnSelectEvent( obj, eventData );
	}

	/// <summary>
	/// Only logs the move and does not call the base handler.
	/// </summary>
	public override void OnMoveEvent( GameObject obj, AxisEventData eventData )
	{
		Debug.Log( string.Format( "!!!!! UIFightNavController.OnMoveEvent obj:{0} event:{1}", obj, eventData ) );
	}

	public override void OnObjectShown( GameObject obj )
	{ 
		visibleObjects.Add( obj );
	}

	public override void OnObjectHidden( GameObject obj )
	{ 
		visibleObjects.Remove( obj );
	}
}
