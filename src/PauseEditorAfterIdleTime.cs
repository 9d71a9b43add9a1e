using UnityEngine;

public class PauseEditorAfterIdleTime : MonoBehaviour
{

	/// <summary>
	/// Measured in unscaled real seconds, so time scale and pausing do not affect it.
	/// </summary>
	public float maxIdleTime = 240f;			// time to break, set to 240 seconds

	float lastActivityTime;
	Vector3 lastMousePosition;
	public bool justPaused;

	void OnApplicationPause (bool pauseStatus)
	{
		// Returning from an application pause counts as activity.
		lastActivityTime = Time.realtimeSinceStartup;
	}

	void OnStart ()
	{
		lastActivityTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		float time = Time.realtimeSinceStartup;

		// After a break the idle timer restarts from the first frame that runs again.
		if (justPaused) {	// the just paused timer properly resets after pausing, then we unpause it.
			lastActivityTime = time;
			justPaused = false;
		}

		Vector3 mousePos = Input.mousePosition;
		// Any change in mouse position or a key press resets the idle timer.
		bool mouseHasMoved = lastMousePosition != mousePos;

		if (Input.anyKeyDown || mouseHasMoved) {
			lastMousePosition = mousePos;
			lastActivityTime = time;
		}
		
		if (time - lastActivityTime > maxIdleTime) {
			// Debug.Break pauses the editor at the end of this frame.
			Debug.Break();
			justPaused = true;
		}
	}
}
