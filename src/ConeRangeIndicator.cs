/*
 * Draws a cone-shaped range marker from an arc mesh and two edge lines, turned to face a
 * direction. Show activates and places the marker, then calls UpdateRange. UpdateRange rebuilds
 * meshes only when size or offset change, and recolours every renderer with a material chosen by
 * kind.
 */
using UnityEngine;

public class ConeRangeIndicator : MonoBehaviour, ConeRangeIndicatorInterface {
    public TexturedArcRenderer arcRenderer;
    public TexturedLineRenderer leftLine;
    public TexturedLineRenderer rightLine;
    public Transform container;
    public Material[] materials;
    private Renderer[] renderers;

    private void Awake() {
        // Gathered once, including inactive children, so all parts share the chosen material.
        renderers = this.GetComponentsInChildren<Renderer>(true);
    }

    public void Show(Vector3 center, Vector3 direction, float degrees, float length, ConeRangeIndicatorEffectEnum kind, float startOffset) {
        gameObject.SetActive(true);
        transform.position = center;
        this.UpdateRange(direction, degrees, length, kind, startOffset);
    }

    public void UpdateRange(Vector3 direction, float degrees, float length, ConeRangeIndicatorEffectEnum kind, float startOffset) {
        container.localEulerAngles = new Vector3(0.0f, 0.0f, ((Vector2)direction).Angle() - 90);
        // Meshes are rebuilt only when the angle or length differs, avoiding regeneration on every
        // call.
        if (arcRenderer.degrees != degrees || arcRenderer.ringSize != length) {
            arcRenderer.degrees = degrees;
            arcRenderer.ringSize = length;
            arcRenderer.CreateMesh();
        }

        // Only the left line is compared; the right line is always assigned the same values
        // alongside it.
        if (leftLine.length != length || leftLine.startOffset != startOffset) {
            leftLine.length = length;
            rightLine.length = length;
            leftLine.startOffset = startOffset;
            rightLine.startOffset = startOffset;
            leftLine.CreateMesh();
            rightLine.CreateMesh();
        }

        // The edges sit at plus and minus half the angle: a 60 degree cone puts the lines at +30
        // and -30 and the arc at 90 - 30 = 60.
        float degansAngle = degrees / 2;
        leftLine.transform.localEulerAngles = new Vector3(0.0f, 0.0f, degansAngle);
        rightLine.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -degansAngle);
        arcRenderer.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90 - (degrees/2));

        // The enum value is used as an index, so each kind needs a material at that position.
        var material = materials[(int)kind];
        foreach (var renderer in renderers) {
            renderer.sharedMaterial = material;
        }
        //we need to update it because we deactivate the object so we need to fix its position if we reposition it while its inactive
        GetComponent<Elrizo.Legends.View.Game.Order.LayerBehaviour>().ForceUpdate();

    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
