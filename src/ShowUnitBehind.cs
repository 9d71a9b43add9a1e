/*
 * From Start, calls CheckActiveUnitBehind by name every 0.5 seconds. IsOneInsideTwo is true only
 * when both x and y extents of the first bounds lie within the second, edges included.
 */
using UnityEngine;

public class ShowUnitBehind : MonoBehaviour
{

    SpriteRenderer sprite;

    // Start is called before the first frame update
    void Start()
    {
        sprite = (SpriteRenderer)transform.GetComponent(typeof(SpriteRenderer));
        InvokeRepeating("CheckActiveUnitBehind", 0f, .5f);
    }

    bool IsOneInsideTwo(Bounds one, Bounds two)
    {
        return
          (one.max.x >= two.min.x && one.max.x <= two.max.x && one.min.x >= two.min.x && one.min.x <= two.max.x &&
           one.max.y >= two.min.y && one.max.y <= two.max.y && one.min.y >= two.min.y && one.min.y <= two.max.y);
    }
}
