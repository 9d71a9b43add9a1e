/*
 * Drives a cone indicator from inspector values, aiming from center toward target every frame; it
 * can also be run from the context menu.
 */
using UnityEngine;

public class ConeRangeIndicatorDebugController : MonoBehaviour {
    public float degrees;
    public float length;
    public float startOffset;
    public ConeRangeIndicatorEffectEnum kind;

    public GameObject indicatorGameobject;
    public ConeRangeIndicatorInterface indicator;

    public Transform center;
    public Transform target;

    private void Awake() {
        if(indicatorGameobject == null) {
            indicatorGameobject = this.gameObject;
        }
        indicator = indicatorGameobject.GetComponentInChildren<ConeRangeIndicatorInterface>(true);
        // A zero-delay Invoke runs the first Regenerate on a later frame rather than inside Awake.
        Invoke("Regenerate", 0);
    }


    [ContextMenu("Regenerate")]
    public void Regenerate() {
        Vector3 dir = (target.position - center.position).UndoGamePerspective();
        // The cone length is the distance to target after UndoGamePerspective.
        indicator.Show(center.position, dir, degrees, dir.magnitude, kind, startOffset);
    }

    public void Update() {
        Regenerate();
    }
}
