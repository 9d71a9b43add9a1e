/*
 * Sets a CinematicItemWithDelegate to done after a delay unless FinishedAsDone is called first. If
 * the delay runs out while the coroutine is still recorded, the optional error message is logged.
 */
using System.Collections;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame {
	internal class CinematicTimeoutCoroutineHelper {
		private MonoBehaviour component;
		private Coroutine coroutine;
		private CinematicItemWithDelegate item;
		private string errorMessage;

		private CinematicTimeoutCoroutineHelper() {
		}

		public static CinematicTimeoutCoroutineHelper Timeout(MonoBehaviour theComponent, CinematicItemWithDelegate theItem, float delay, string message) {
			var helper = new CinematicTimeoutCoroutineHelper {
				component = theComponent,
				item = theItem,
				errorMessage = message,
			};
			// Adds one frame at 30 per second, so a 2 s delay waits about 2.033 s.
			helper.coroutine = helper.component.StartCoroutine(TimeoutCoroutine(helper, delay + (1.0f / 30)));
			return helper;
		}
		
		public void FinishedAsDone() {
			item.isDone = true;
			if(coroutine != null) {
				component.StopCoroutine(coroutine);
			}
			coroutine = null;
		}

		private static IEnumerator TimeoutCoroutine(CinematicTimeoutCoroutineHelper helper, float delay) {
			yield return new WaitForSeconds(delay);
			helper.item.isDone = true;
			if(helper.coroutine != null) {
				if(helper.errorMessage != null) {
					Debug.LogError(helper.errorMessage);
				}
				helper.coroutine = null;
			}
		}
	}
}
