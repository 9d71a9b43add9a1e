using UnityEngine;

namespace Lean.Touch
{
	// This script adds smoothing to the LeanCameraMove component
	public class LeanCameraMoveSmooth : LeanCameraMove
	{
		[Tooltip("How quickly the zoom reaches the target value")]
		public float Dampening = 10.0f;

		/// <summary>
		/// Lets the base snap move the camera and banks the jump in remainingDelta. It then
		/// restores the position so LateUpdate eases toward the target.
		/// </summary>
		public override void SnapToSelection()
		{
			var startPos = transform.localPosition;
			base.SnapToSelection();
			remainingDelta += transform.localPosition - startPos;
			transform.localPosition = startPos;
		}

		Vector3 remainingDelta;

		protected void LateUpdate()
		{
			var startPos = transform.localPosition;
			base.LateUpdate();
			remainingDelta += transform.localPosition - startPos;
			// Each frame moves by the remaining delta minus the new remainder. For example, with
			// factor 0.2, 10 units left becomes 8, so the camera moves 2.
			var factor = LeanTouch.GetDampenFactor(Dampening, Time.deltaTime);
			var newRemaining = Vector3.Lerp(remainingDelta, Vector3.zero, factor);

			// this is for when other scripts are also controlling the position, so we only dampen last -> target
			transform.localPosition = startPos +
			                          remainingDelta
			                          - newRemaining;
			remainingDelta = newRemaining;
		}
	}
}
