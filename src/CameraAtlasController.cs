using DG.Tweening;
using UnityEngine;

/// <summary>
/// Camera of the atlas (hub) scene: the player drags it over the atlas while no window is open,
/// and it moves to the adventure polaroids. Positions keep the camera's z and are clamped so the
/// view stays inside the atlas collider.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraAtlasController : MonoBehaviour
{
    public BoxCollider2D atlasCollider2d;
    /// <summary>
    /// Viewport rectangle a framed point is brought into; a point already inside leaves the
    /// camera still.
    /// </summary>
    public CameraWindow frameWindow = new CameraWindow(0.2f, 0.2f, 0.8f, 0.8f);
    public float frameDuration = 0.4f;

    private Camera atlasCamera;
    private bool interactionEnabled = true;
    private bool dragging;
    private Vector3 lastPointerWorld;
    private Tweener moveTween;

    private void Awake()
    {
        atlasCamera = GetComponent<Camera>();
    }

    /// <summary>
    /// A window opened over the atlas: dragging stops until EnableInteraction.
    /// </summary>
    public void DisableInteraction()
    {
        interactionEnabled = false;
        dragging = false;
    }

    public void EnableInteraction()
    {
        interactionEnabled = true;
    }

    public void CenterOnPolaroid(Vector3 position)
    {
        KillMove();
        transform.position = Clamp(new Vector3(position.x, position.y, transform.position.z));
    }

    public void CenterOnPolaroidWithTween(Vector3 position, float duration)
    {
        MoveTo(new Vector3(position.x, position.y, transform.position.z), duration);
    }

    /// <summary>
    /// Moves only as far as needed to bring the point inside frameWindow.
    /// </summary>
    public void FramePointOnCamera(Vector3 position)
    {
        Vector3 viewport = atlasCamera.WorldToViewportPoint(position);
        float dx = 0f;
        float dy = 0f;
        if (viewport.x < frameWindow.minX)
        {
            dx = viewport.x - frameWindow.minX;
        }
        else if (viewport.x > frameWindow.maxX)
        {
            dx = viewport.x - frameWindow.maxX;
        }
        if (viewport.y < frameWindow.minY)
        {
            dy = viewport.y - frameWindow.minY;
        }
        else if (viewport.y > frameWindow.maxY)
        {
            dy = viewport.y - frameWindow.maxY;
        }
        if (dx == 0f && dy == 0f)
        {
            return;
        }
        Vector3 target = atlasCamera.ViewportToWorldPoint(new Vector3(0.5f + dx, 0.5f + dy, 0f));
        MoveTo(new Vector3(target.x, target.y, transform.position.z), frameDuration);
    }

    private void Update()
    {
        if (!interactionEnabled || !Input.GetMouseButton(0))
        {
            dragging = false;
            return;
        }
        Vector3 pointerWorld = atlasCamera.ScreenToWorldPoint(Input.mousePosition);
        if (dragging)
        {
            KillMove();
            Vector3 delta = lastPointerWorld - pointerWorld;
            delta.z = 0f;
            transform.position = Clamp(transform.position + delta);
            // The world point under the pointer moved with the camera.
            pointerWorld += delta;
        }
        lastPointerWorld = pointerWorld;
        dragging = true;
    }

    private void MoveTo(Vector3 target, float duration)
    {
        KillMove();
        moveTween = transform.DOMove(Clamp(target), duration);
    }

    private void KillMove()
    {
        if (moveTween != null)
        {
            moveTween.Kill();
            moveTween = null;
        }
    }

    /// <summary>
    /// Without a collider the position is left as given; an atlas narrower than the view keeps
    /// the camera on its centre line.
    /// </summary>
    private Vector3 Clamp(Vector3 position)
    {
        if (atlasCollider2d == null)
        {
            return position;
        }
        Bounds bounds = atlasCollider2d.bounds;
        float halfHeight = atlasCamera.orthographicSize;
        float halfWidth = halfHeight * atlasCamera.aspect;
        position.x = ClampAxis(position.x, bounds.min.x + halfWidth, bounds.max.x - halfWidth, bounds.center.x);
        position.y = ClampAxis(position.y, bounds.min.y + halfHeight, bounds.max.y - halfHeight, bounds.center.y);
        return position;
    }

    private static float ClampAxis(float value, float min, float max, float center)
    {
        if (min > max)
        {
            return center;
        }
        return Mathf.Clamp(value, min, max);
    }
}
