/*
 * Moves this GameObject to the layer named in layerName whenever Execute is called.
 */
using Elrizo.Legends.Utils;

using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	public class MoveObjectsToLayer : MonoBehaviour
	{
		public string layerName;

		public void Execute ()
		{
			gameObject.MoveToLayer( layerName );
		}
	}
}
