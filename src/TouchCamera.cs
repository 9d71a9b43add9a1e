/*
 * Turns touch input into control of an orthographic camera: one finger pans, and two fingers pan,
 * rotate about the view axis and zoom. oldTouchPositions holds the previous frame's touches and
 * also serves as mode state, since a non-null second entry means a pinch was in progress.
 */
using UnityEngine;
 
public class TouchCamera : MonoBehaviour
{
    private Vector2? [] oldTouchPositions = {
        null,
        null
    };
    private Vector2 oldTouchVector;
    private float oldTouchDistance;
 
    private Camera camera;

    void Start () {
        camera = Camera.main;
    }

    void Update () {
        if (Input.touchCount == 0) {
            oldTouchPositions[0] = null;
            oldTouchPositions[1] = null;
        }
        else if (Input.touchCount == 1) {
            // Starting a drag, or dropping from two fingers to one, only records the anchor, so
            // the view doesn't jump on that frame.
            if (oldTouchPositions[0] == null || oldTouchPositions[1] != null) {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = null;
            }
            else {
                Vector2 newTouchPosition = Input.GetTouch(0).position;

                // The view is 2*orthographicSize world units tall, so pixels times that over
                // pixelHeight turns the drag into world units.
                transform.position += transform.TransformDirection((Vector3) ((Vector2) oldTouchPositions[0] - newTouchPosition) * camera.orthographicSize / camera.pixelHeight * 2f);

                oldTouchPositions[0] = newTouchPosition;
            }
        }
        else {
            if (oldTouchPositions[1] == null) {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = Input.GetTouch(1).position;
                oldTouchVector = (Vector2) (oldTouchPositions[0] - oldTouchPositions[1]);
                oldTouchDistance = oldTouchVector.magnitude;
            }
            else {
                Vector2 screen = new Vector2(camera.pixelWidth, camera.pixelHeight);

                Vector2[] newTouchPositions = {
                    Input.GetTouch(0).position,
                    Input.GetTouch(1).position
                };
                Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
                float newTouchDistance = newTouchVector.magnitude;

                // The sum of both touches minus the screen size is twice the midpoint's offset
                // from centre; this moves to the old midpoint before rotating and scaling.
                transform.position += transform.TransformDirection((Vector3) ((Vector2) (oldTouchPositions[0] + oldTouchPositions[1] - screen) * camera.orthographicSize / screen.y));
                // The normalised cross product is the sine of the angle between the finger
                // vectors; clamping keeps Asin in its domain.
                transform.localRotation *= Quaternion.Euler(new Vector3(0, 0, Mathf.Asin(Mathf.Clamp((oldTouchVector.y * newTouchVector.x - oldTouchVector.x * newTouchVector.y) / oldTouchDistance / newTouchDistance, -1f, 1f)) / Mathf.PI * 180));
                camera.orthographicSize *= oldTouchDistance / newTouchDistance;
                // Moving back by the new midpoint at the new size keeps the point under the
                // fingers fixed.
                transform.position -= transform.TransformDirection((Vector3) (((newTouchPositions[0] + newTouchPositions[1] - screen) * camera.orthographicSize / screen.y)));

                oldTouchPositions[0] = newTouchPositions[0];
                oldTouchPositions[1] = newTouchPositions[1];
                oldTouchVector = newTouchVector;
                oldTouchDistance = newTouchDistance;
            }
        }
    }
}
