/*
 * Every LateUpdate, pins this transform to worldPos's main-camera screen point.
 */
using UnityEngine;

public class WorldToHudPositionUpdate : MonoBehaviour
{
    public Vector3 worldPos;
    void LateUpdate()
    {
        transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPos);
    }
}
