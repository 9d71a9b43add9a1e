/*
 * Sets a fixed frame of one animation on the assigned skeleton data once at Start, in edit mode
 * too; without data it does nothing.
 */
using Elrizo.ExoSkeleton;

using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	[ExecuteInEditMode]
	public class ExoSkeletonAutoSetAnimationFrame : MonoBehaviour
	{
		public ExoSkeletonData exoSkeletonData;
		public string          animationId;
		public int             frame;

		private void Start ()
		{
			if ( exoSkeletonData != null )
			{
				exoSkeletonData.SetAnimFrame( animationId, frame );
			}
		}
	}
}
