/*
 * Keeps an orthographic camera's view inside a 2D box collider by clamping this transform's
 * position after movement on each late update.
 */
using UnityEngine;

namespace Lean.Touch
{
	// This script will constrain the current position to the specified collider bounds
	public class LeanConstrainToBox2D : MonoBehaviour
	{
		[Tooltip("The box collider this transform will be constrained to")]
		public BoxCollider2D mapCollider2d;

		private Transform mapImageTransform;

		public Camera camera;

		public void Init(Transform mapImageTransform) {
			camera = Camera.main;
			this.mapCollider2d = mapImageTransform.GetComponent<BoxCollider2D>();
		}

		// This will be called after movement
		public virtual void LateUpdate()
		{
			if(camera == null) { return; }
			float height = camera.orthographicSize;
			// These are the half extents of the view. orthographicSize is half the height, so with
			// size 5 and aspect 1.6 the view reaches 5 units up and down and 8 units left and
			// right of the center.
			float width = camera.orthographicSize * camera.aspect;

			Bounds bounds = mapCollider2d.bounds;
			float bottom = bounds.min.y;
			float top = bounds.max.y;
			float minHorizontalPosition = bounds.min.x;
			float maxHorizontalPosition = bounds.max.x;

			// The view edges must stay inside the collider, so the center is clamped inward by the
			// half extents on each axis, and z is set to -10.
			transform.position = new Vector3(
				Mathf.Clamp(transform.position.x, minHorizontalPosition + width, maxHorizontalPosition - width),
				Mathf.Clamp(transform.position.y, bottom + height, top - height),
				-10);
		}
	}
}
