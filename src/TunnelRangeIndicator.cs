using Elrizo.Legends.View.Game.Order;
using UnityEngine;

/// <summary>
/// Render a area with two borders parallels and a quad in the middle around a border.
/// The quad doeset have borders, this job is delegate to the parallel lines.
/// </summary>
public class TunnelRangeIndicator : MonoBehaviour, TunnelRangeIndicatorInterface
{
    /// <summary>
    /// The left border of the area
    /// </summary>
    public TexturedLineRenderer leftLine;
    /// <summary>
    /// The right border of the area
    /// </summary>
    public TexturedLineRenderer rightLine;
    /// <summary>
    /// The transform that represent the border of the quad
    /// /!\ invisible in the game
    /// </summary>
    public Transform container;
    /// <summary>
    /// The materials the indicator is using to render, if a style is not use, it can be empty
    /// </summary>
    public Material[] materials;

    /// <summary>
    /// Collected once, including inactive children, so every renderer gets the style material.
    /// </summary>
    private Renderer[] renderers;

    private void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>(true);
    }

    /// <summary>
    /// Shows the area.
    /// </summary>
    /// <param name="center">The center of the quad.</param>
    /// <param name="direction">The direction the area will render the quad.</param>
    /// <param name="width">The width of the quad from the two borders lines.</param>
    /// <param name="length">The length of the quad.</param>
    /// <param name="kind">The style this indicator will have.</param>
    /// <param name="startOffset">The start offset of the borders lines.</param>
    public void Show(
        Vector3 center,
        Vector3 direction,
        float width,
        float length,
        ConeRangeIndicatorEffectEnum kind,
        float startOffset
        )
    {
        // Activated before the range is updated.
        gameObject.SetActive(true);
        UpdateRange(center, direction, width, length, kind, startOffset);
    }

    /// <summary>
    /// Updates the range rendering method.
    ///
    /// </summary>
    /// <param name="center">The center of the quad.</param>
    /// <param name="direction">The direction the area will render the quad.</param>
    /// <param name="width">The width of the quad from the two borders lines.</param>
    /// <param name="length">The length of the quad.</param>
    /// <param name="kind">The style this indicator will have.</param>
    /// <param name="startOffset">The start offset of the borders lines.</param>
    public void UpdateRange(Vector3 center, Vector3 direction, float width, float length, ConeRangeIndicatorEffectEnum kind, float startOffset)
    {
        transform.position = center;
        // Only the x and y of direction are used. The container is rotated about Z by the
        // direction's angle minus 90.
        container.localEulerAngles = new Vector3(0, 0, ((Vector2)direction).Angle() - 90);

        // Meshes are rebuilt only when the length or start offset changes. Only leftLine is
        // compared, which works because both lines are always set together here.
        if (leftLine.length != length || leftLine.startOffset != startOffset)
        {
            leftLine.length = length;
            rightLine.length = length;

            leftLine.startOffset = startOffset;
            rightLine.startOffset = startOffset;

            leftLine.CreateMesh();
            rightLine.CreateMesh();
        }

        // The borders sit at ±width/2; a width of 2 puts them at x = -1 and x = 1.
        rightLine.transform.localPosition = new Vector3(width / 2, 0, 0);
        leftLine.transform.localPosition = new Vector3(-width / 2, 0, 0);

        // The kind's integer value indexes materials, so the array must reach every kind that is
        // used.
        var material = materials[(int) kind];

        foreach (var renderer in renderers)
        {
            renderer.sharedMaterial = material;
        }

        // Requires a LayerBehaviour on the same GameObject.
        GetComponent<LayerBehaviour>().ForceUpdate();
    }

    /// <summary>
    /// Hides this instance.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
