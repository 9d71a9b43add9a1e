/*
 * Smooths camera zoom: on each late update the base component sets the target Zoom, and
 * currentZoom then eases toward that target before it is applied.
 */
using UnityEngine;

namespace Lean.Touch
{
	// This script adds smoothing to the LeanCameraZoom component
	public class LeanCameraZoomSmooth : LeanCameraZoom
	{
		[Tooltip("How quickly the zoom reaches the target value")]
		public float Dampening = 10.0f;

		public float currentZoom;

		protected virtual void OnEnable()
		{
		}

		private void Start() {
			currentZoom = Zoom;
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			var factor = LeanTouch.GetDampenFactor(Dampening, Time.deltaTime);

			currentZoom = Mathf.Lerp(currentZoom, Zoom, factor);
			SetZoom(currentZoom);
		}
	}
}
