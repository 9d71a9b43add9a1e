/*
 * Keeps the camera's visible width constant across aspect ratios. It also writes the camera
 * position to this object, clamped so the view stays inside a collider's area.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Utils.Parallax
{
	[ExecuteInEditMode]
	public class CameraBasicComponent : MonoBehaviour
	{
		public float      orthoSize;
		public float      referenceAspectRatio;
		public Camera     camera;
		public BoxCollider2D visibleCameraBounds;

		public void Update ()
		{
			// AR corrected size
			camera.orthographicSize = orthoSize / ( camera.aspect / referenceAspectRatio );

			if ( visibleCameraBounds == null )
			{
				return;
			}
			var bounds = ViableCameraBounds;
			var pos = camera.transform.position;
			pos.x = Mathf.Clamp( pos.x, bounds.min.x, bounds.max.x );
			pos.y = Mathf.Clamp( pos.y, bounds.min.y, bounds.max.y );
			transform.position = pos;
		}

		public Bounds ViableCameraBounds
		{
			get
			{
				var bounds = visibleCameraBounds.bounds;
				var rectD = CameraBounds;
				// Expand changes the total size, so each side moves in by half the view: a 40 by
				// 20 box with a 17.78 by 10 view leaves 22.22 by 10 for the camera's center.
				bounds.Expand( new Vector3 ( -rectD.width, -rectD.height, 0f ));
				return bounds;
			}
		}

		public Rect CameraBounds
		{
			get
			{
				var orthoSize = camera.orthographicSize;
				var width = orthoSize * Screen.width / Screen.height;
				return new Rect(camera.transform.position, new Vector2(width * 2, orthoSize * 2));
			}
		}
	}
}
