/*
 * Mirrors the object's x scale after each physics step to face the direction of horizontal
 * movement. For example, with initialDirection 1 and scale.x 2, moving right gives 2 and moving
 * left gives -2. A step with no movement keeps the last facing.
 */
using UnityEngine;

public class FlipByMoveDirection : MonoBehaviour
{
    public float initialDirection = 1;
    float lastPositionX;

    void Start()
    {
        lastPositionX = transform.position.x;
    }

    void FixedUpdate()
    {
        float worldX = transform.position.x;
        float deltaX = Mathf.Abs(worldX - lastPositionX);
        float sign = Mathf.Sign(worldX - lastPositionX);
        if (deltaX > 0)
        {
            Vector3 localScale = transform.localScale;
            localScale.x = initialDirection * sign * Mathf.Abs(localScale.x);
            transform.localScale = localScale;
        }
        lastPositionX = worldX;
    }
}
