/*
 * Shows an out-of-range popup at a world position. The prefab is loaded from the scenario bundle
 * once on awake, and each SpawnErrorFeedback call instantiates a new copy and plays its LabelPopUp
 * tween.
 */
using Elrizo.AssetBundles;
using Elrizo.Legends.Utils;

using UnityEngine;

namespace Elrizo.Legends.View.Utils.Debug
{
	public class TargetInteractionDebug : MonoSingleton<TargetInteractionDebug>
	{
		private GameObject errorFeedback;

		protected override void OnAwake ()
		{
			errorFeedback = AssetBundleManager.LoadAsset<GameObject>( "scenario", "OutOfRange" );
		}

		public void SpawnErrorFeedback ( Vector3 position )
		{
			var go = Instantiate( errorFeedback, position, Quaternion.identity );
			go.transform.position = position;
			go.transform.GetComponentInChildren<LabelPopUp>().PlayTween();
		}
	}
}
