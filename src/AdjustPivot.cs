/*
 * Offsets the object once at start by its sprite pivot.
 */
using UnityEngine;

public class AdjustPivot : MonoBehaviour
{
    void Start()
    {
        SpriteRenderer sprite = transform.GetComponent<SpriteRenderer>();
        
        if (sprite != null)
        {
            // Pivot pixels over pixelsPerUnit: (50,25) at 100 gives (0.5,0.25).
            Vector3 oldPos = new Vector3((sprite.sprite.pivot.x/sprite.sprite.pixelsPerUnit), (sprite.sprite.pivot.y/sprite.sprite.pixelsPerUnit));
            transform.localPosition += oldPos;
        }
    }
}
