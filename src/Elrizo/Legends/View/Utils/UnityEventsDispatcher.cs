/*
 * Invokes startEvent once, when the component starts.
 */
using UnityEngine.Events;

using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	public class UnityEventsDispatcher : MonoBehaviour
	{
		public UnityEvent startEvent;

		public void Start ()
		{
			startEvent.Invoke();
		}
	}
}
