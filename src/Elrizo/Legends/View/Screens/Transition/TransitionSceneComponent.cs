/*
 * Runs scene changes through an intermediate transition scene. TransitionToNextScene stores the
 * target bundle and scene in static fields and loads the transition scene. When that scene's
 * component starts, it clears LeanTouch's temporary raycast results and frees memory. It can pause
 * for a debug resume button or dump textures, then loads the stored target.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Elrizo.AssetBundles;
using Elrizo.Legends.Performance;
using Lean.Touch;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Elrizo.Legends.View.Screens.Transition
{
	public class TransitionSceneComponent : MonoBehaviour
	{
		public static string nextScene;
		public static string bundleId;
		private       bool   waitingToResume;

		private IEnumerator Start ()
		{
			// GC After scene change, kind of intensive op, wait a bit
			yield return null;

			LeanTouch.ClearTempRaycastResults();
			GC.Collect();
			var asyncOperation = Resources.UnloadUnusedAssets();

			while ( !asyncOperation.isDone )
			{
				yield return null;
			}

			GC.Collect();

			// When the debug option is set, the loop below holds until the RESUME button in OnGUI
			// clears this flag.
			waitingToResume = SROptions.Current.DefaultContainer.WAIT_ON_TRANSITION;

			while ( waitingToResume )
			{
				yield return null;
			}

			if ( SROptions.Current.DefaultContainer.DUMP_ON_TRANSITION )
			{
				SROptions.Current.DefaultContainer.DumpTextures();
			}

			GC.Collect();

			yield return null;

			string bundleIdToStore = bundleId;
			string nextSceneToStore = nextScene;

			// The values are copied and cleared before loading, so the statics are empty when the
			// target scene starts.
			bundleId = null;
			nextScene = null;

			ProfilerInfoWatcher.Instance.ClearLocalMax();

			AssetBundleManager.LoadScene( bundleIdToStore, nextSceneToStore );
		}

		public static void TransitionToNextScene ( string theBundleId, string theNextScene )
		{
			nextScene = theNextScene;
			bundleId = theBundleId;

			AssetBundleManager.LoadScene( "scenes", SceneDB.GetScene( "transition" ) );
		}

		private void OnGUI ()
		{
			if ( waitingToResume )
			{
				if ( GUI.Button( new Rect( 10, 10, 150, 100 ), "RESUME" ) )
				{
					waitingToResume = false;
				}

				if ( GUI.Button( new Rect( 170, 10, 150, 100 ), "DUMP TEXTURES" ) )
				{
					SROptions.Current.DefaultContainer.DumpTextures();
				}
			}
		}
	}
}
