/*
 * Shows a tunnel range indicator from center toward target, once just after Awake through Invoke
 * and again every frame. The indicator's length is the length of the corrected offset.
 */
using UnityEngine;


public class TunnelRangeIndicatorDebugController : MonoBehaviour
{
    public float width;
    public float length;
    public float startOffset;

    public ConeRangeIndicatorEffectEnum kind;

    public GameObject indicatorGameobject;

    public TunnelRangeIndicatorInterface indicator;

    public Transform center;
    public Transform target;


    void Awake()
    {
        if (indicatorGameobject == null)
        {
            indicatorGameobject = gameObject;
        }

        // Searches children including inactive ones, so a hidden indicator is still found.
        indicator = indicatorGameobject.GetComponentInChildren<TunnelRangeIndicatorInterface>(true);
        Invoke("Regenerate", 0f);
    }

    [ContextMenu("Regenerate")]
    public void Regenerate()
    {
        // The offset goes through UndoGamePerspective first, so direction and length both use the
        // corrected vector.
        Vector3 direction = (target.position - center.position).UndoGamePerspective();
        indicator.Show(
            center.position,
            (direction),
            width,
            direction.magnitude,
            kind,
            startOffset
            );
    }

    public void Update()
    {
        Regenerate();
    }
}
