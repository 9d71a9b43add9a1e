/*
 * Invokes activate repeatedly from a coroutine, after an optional initial delay and then after
 * each periodic delay. This continues forever unless disabled is set at Start. With waitForEnd,
 * each round also waits for Ended before its delay. Restart re-enables the loop and starts over;
 * Stop halts it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Utils;

namespace Elrizo.Legends.View.Utils
{
	public class PeriodicExecutor : MonoBehaviour
	{
		public bool           disabled;
		public ValueRange     initialDelay;
		public UnityEvent     activate;
		public ValueRange     periodicDelay;
		public bool           waitForEnd;
		private bool          waiting;

		public IEnumerator Start ()
		{
			if ( !disabled )
			{
				if ( initialDelay.max > 0f )
				{
					yield return new WaitForSeconds( initialDelay.RandomWithin() );
				}

				do
				{
					// This is set before Invoke, so a listener that calls Ended at once does not
					// leave the loop waiting.
					waiting = true;
					activate.Invoke();

					if ( waitForEnd )
					{
						while ( waiting )
						{
							yield return null;
						}
					}

					yield return new WaitForSeconds( periodicDelay.RandomWithin() );
				} while ( true );
			}
		}

		public void Ended ()
		{
			waiting = false;
		}

		public void Restart ()
		{
			disabled=false;
			StopAllCoroutines();
			StartCoroutine( Start() );
		}

		public void Stop ()
		{
			StopAllCoroutines();
		}
	}
}
