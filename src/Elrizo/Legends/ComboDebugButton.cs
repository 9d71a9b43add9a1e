/*
 * Holds a dropdown, a button and a title, and on each Update calls the optional updateAction with
 * itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Elrizo.Legends
{
	public class ComboDebugButton : MonoBehaviour
	{
		public UnityEngine.UI.Dropdown dropDown;
		public UnityEngine.UI.Button button;
		public Text title;

		public Action<ComboDebugButton> updateAction;

		public void Update()
		{
			if (updateAction != null)
			{
				updateAction.Invoke(this);
			}
		}
		
	}
}
