/*
 * Sizes the main orthographic camera at startup so its view spans the width of a 2D box collider.
 * It then stretches that box to the view's height and scales both by divideBy. The Lean constrain
 * and smoothing components stay disabled for one second before being re-enabled.
 * SetMaxMinOrthosizeCamera is a separate public path that refits the orthographic size to the
 * collider's bounds.
 */
using Lean.Touch;
using UnityEngine;

public class MainMenuCamera : MonoBehaviour
{
    public BoxCollider2D cameraLimits;

    private Camera mainCamera;

    public float divideBy = 1;

    private LeanConstrainToBox2D constrainToBox2D;

    private LeanCameraMoveSmooth moveSmooth;

    private void Awake()
    {
        mainCamera = Camera.main;

        constrainToBox2D = Camera.main.GetComponent<LeanConstrainToBox2D>();

        moveSmooth = Camera.main.GetComponent<LeanCameraMoveSmooth>();

        constrainToBox2D.enabled = false;

        moveSmooth.enabled = false;

        // Half the visible height that fits the box width on this screen. For example, width 20 on
        // a 1080x1920 screen gives 20*1920/1080*0.5 ≈ 17.78.
        Camera.main.orthographicSize =
            (cameraLimits.size.x * Screen.height / Screen.width) * 0.5f;

        cameraLimits.size = new Vector2(cameraLimits.size.x, Camera.main.orthographicSize * 2);

        cameraLimits.size /= divideBy;

        Camera.main.orthographicSize = Camera.main.orthographicSize / divideBy / divideBy;

        // Disabled components get no updates, so for the first second the constraint and smoothing
        // cannot move the camera.
        Invoke("AnimateLayersScale", 1);
    }

    private void AnimateLayersScale()
    {
        constrainToBox2D.enabled = true;

        moveSmooth.enabled = true;
    }

    private void Start()
    {
        

    }

    public void SetMaxMinOrthosizeCamera()
    {
        float screenRatio = (float)Screen.width / (float)Screen.height;
        float targetRatio = cameraLimits.bounds.size.x / cameraLimits.bounds.size.y;
        var x = cameraLimits.bounds.size.x;
        var y = cameraLimits.bounds.size.y;

        // A box taller than it is wide gets the size at which the camera's width equals the box
        // width.
        if(x < y)
        {
            mainCamera.orthographicSize = x / (2 * mainCamera.aspect);
            return;
        }

        float constantWidthSize = y / 2;
        float constantHeight = screenRatio * constantWidthSize;
        float constantHeightSize = 2 * constantHeight;

        mainCamera.orthographicSize = constantWidthSize;

        // A wide box first fits its height. If the screen then shows more width than the box has,
        // the box width is fitted instead. For example, a 30x10 box on a 16:9 screen gives size 5
        // and a visible width of about 17.8, so 5 is kept.
        if(constantHeightSize > cameraLimits.bounds.size.x)
        {
            mainCamera.orthographicSize = 0.5f * (cameraLimits.bounds.size.x / screenRatio);
        }

    }

}
