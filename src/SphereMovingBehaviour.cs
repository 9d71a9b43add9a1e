/*
 * Sweeps the object between the screen's left and right world edges, and colours it by frame time.
 */
using UnityEngine;

public class SphereMovingBehaviour : MonoBehaviour
{
    float minimum;
    float maximum;
    float t = 0.0f;
    Vector3 startPosition;
    Material material;

    void Start()
    {
        // Turning off vSync lets the 60 fps target take effect, so the frame-time colours reflect
        // real frame cost.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        minimum = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).x;
        maximum = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, 0)).x;
        startPosition = transform.position;
        startPosition.x = minimum;
        transform.position = startPosition;
        material = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // For example, a deltaTime of 0.02 s is above 1/60 but below 1/30, so it shows yellow.
        if (Time.deltaTime < 1.0f / 60.0f)
        {
            material.color = Color.green;
        }
        else if (Time.deltaTime < 1.0f / 30.0f)
        {
            material.color = Color.yellow;
        }
        else
        {
            material.color = Color.red;
        }
        transform.position = new Vector3(Mathf.Lerp(minimum, maximum, t), startPosition.y, startPosition.z);
        // Increment and reset
        t += 0.5f * Time.deltaTime;
        // t grows by 0.5 per second, so each sweep lasts about two seconds. Swapping the bounds
        // reverses direction, and any overshoot past 1 is dropped.
        if (t > 1.0f)
        {
            float temp = maximum;
            maximum = minimum;
            minimum = temp;
            t = 0.0f;
        }
    }
}
