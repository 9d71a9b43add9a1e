/*
 * Moves a background layer by a share of the main camera's movement while the layer lies inside a
 * viewport window, giving parallax. Init caches the camera, its starting size and the child sprite
 * renderers; LateUpdate compares the camera position with the last one seen. SetAlpha and
 * UpdateScale change the sprites' opacity and the layer's scale.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class ParallaxLayer : MonoBehaviour
{
    public float speedX;
    public float speedY;
    public bool moveInOppositeDirection;
    public Vector2 viewMin = new Vector2(0.3f, 0.3f);
    public Vector2 viewMax = new Vector2(0.7f, 0.7f);

    private Transform cameraTransform;

    private Vector3 previousCameraPosition;
    private bool previousMoveParallax;
    private float cameraSizeOri;
    private Camera gameCamera;
    private List<SpriteRenderer> images = new List<SpriteRenderer>();
    private bool isVisible;
    private Tweener scaleTween;

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        gameCamera = Camera.main;
        cameraTransform = gameCamera.gameObject.transform;
        previousCameraPosition = cameraTransform.position;
        cameraSizeOri = gameCamera.orthographicSize;
        transform.GetComponentsInChildren(images);
    }

    private void LateUpdate()
    {
        Vector3 localPosition = gameCamera.WorldToViewportPoint(transform.position);

        // Resetting the reference position on entry keeps camera movement made while outside from
        // jumping the layer; positions exactly on the window edges leave isVisible as it was.
        if (localPosition.x > viewMin.x && localPosition.x < viewMax.x && localPosition.y > viewMin.y && localPosition.y < viewMax.y && !isVisible)
        {
            isVisible = true;
            previousCameraPosition = cameraTransform.position;
        }
        else if (localPosition.x < viewMin.x || localPosition.x > viewMax.x || localPosition.y < viewMin.y || localPosition.y > viewMax.y)
        {
            isVisible = false;
        }

        if (isVisible)
        {
            Vector3 cameraMovedBy = cameraTransform.position - previousCameraPosition;
            float modifier;

            if (moveInOppositeDirection == false)
            {
                modifier = 1;
            }
            else
            {
                modifier = -1;
            }

            // Speeds scale each axis: with speedX 0.5, a camera move of 2 to the right moves the
            // layer 1 right, or 1 left when reversed.
            Vector3 parallaxEffect = Vector3.Scale(cameraMovedBy, new Vector3(speedX, speedY)) * modifier;

            transform.position += new Vector3(parallaxEffect.x, parallaxEffect.y, 0);

            previousCameraPosition = cameraTransform.position;
        }
    }

    public void SetAlpha(float value)
    {
        foreach (var image in images)
        {
            // Colour is reset to white, dropping any tint.
            image.color = new Color(1, 1, 1, value);
        }
    }

    public void UpdateScale(float newScale)
    {
        // Running tweens are killed so successive calls don't compete.
        transform.DOKill();
        transform.DOScale(new Vector3(newScale,newScale,1), 0.2f);
    }
}
