/*
 * Extends Icon with empty virtual selection and press-and-hold hooks for subclasses to override,
 * the unit view it shows, and a display flag hidden from the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Elrizo.Legends.View.Game.Units;
using Elrizo.Legends.Model.Common;
using Elrizo.Legends.View;

public class Portrait : Icon {
	
	public virtual void OnDeselect () {
        
	}
	
	public virtual void OnSelected () {
    }
    
    public virtual void OnPressAndHold () {

    }

    public UnitViewComponent unit = null;

    [HideInInspector]
    public bool showDisabled = false;
}
