/*
 * Flips either the referenced component's enabled flag or, when onlyComponent is off, the active
 * state of the component's GameObject.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	public class EnabledTogglerAction : MonoBehaviour
	{
		public Behaviour component;
		public bool      onlyComponent;

		public void Execute ()
		{
			if ( onlyComponent )
			{
				bool status = component.enabled;
				component.enabled = !status;
				return;
			}


			bool enabledStatus = component.gameObject.activeSelf;
			component.gameObject.SetActive( !enabledStatus );
		}
	}
}
