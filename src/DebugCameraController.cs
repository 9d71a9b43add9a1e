/*
 * Pans the main camera by dragging with the chosen mouse button. The scroll wheel zooms the
 * orthographic size while the world point under the cursor stays fixed.
 */
using UnityEngine;

public class DebugCameraController:MonoBehaviour
{
	private Vector3 lastMouse;
	public float scrollWheelScale;
	public int mouseButtonToMove;

	private void Update()
	{
		if(Input.GetMouseButtonDown(mouseButtonToMove))
		{
			lastMouse = Input.mousePosition;
		}
		if(Input.GetMouseButton(mouseButtonToMove))
		{
			var mouseTranslation = Input.mousePosition - lastMouse;
			var towards = Camera.main.WorldToScreenPoint(Camera.main.transform.position);
			// The camera's screen position moves against the mouse delta, so the view follows the
			// drag.
			towards -= mouseTranslation;
			Camera.main.transform.position = Camera.main.ScreenToWorldPoint(towards);
			lastMouse = Input.mousePosition;
		}
		var delta = -Input.GetAxis("Mouse ScrollWheel") * scrollWheelScale;
		var s1 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Camera.main.orthographicSize += delta;
		var s2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Moving back by the cursor's world drift cancels the zoom's offset, which keeps the point
		// under the cursor in place.
		Camera.main.transform.Translate(-(s2 - s1));
	}
}
