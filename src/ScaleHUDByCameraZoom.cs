using System.Collections.Generic;
using UnityEngine;

public class ScaleHUDByCameraZoom : MonoBehaviour
{
    public List<Transform> wordHudsToScale = new List<Transform>();
    
    private float startCameraZoom;
    private Vector3 startScale;
    private Camera myCamera;
    private Vector3 maxScale;
    private Vector3 minScale;
    private NewMapCamera mapCamera;
    
    private void Start()
    {
        mapCamera = FindObjectOfType<NewMapCamera>();
        myCamera = mapCamera.GetComponent<Camera>();
        
        startScale = transform.localScale;
        startCameraZoom = myCamera.orthographicSize;
        // Scale limits are proportional to the zoom limits. For example, start scale 1 at zoom 5
        // with zoomMax 10 gives maxScale 2. The starting orthographic size must not be zero.
        maxScale = startScale * mapCamera.zoomMax / startCameraZoom;
        minScale = startScale * mapCamera.zoomMin / startCameraZoom;
    }
    
    //grow and shrink as the same ratio that the camera zooms in and out by. This way
    // overworld indicators will retain the same size on screen and not appear bigger when you zoom in
    private void Update()
    {
        // ratio runs from 0 at zoomMin to 1 at zoomMax. Dividing by 2.5 keeps the lerp between 0
        // and 0.4, so the scale never goes past 40% of the way to maxScale.
        var ratio = (myCamera.orthographicSize - mapCamera.zoomMin) / (mapCamera.zoomMax - mapCamera.zoomMin);
        for (int i = wordHudsToScale.Count - 1; i >= 0; i--) {
            wordHudsToScale[i].localScale = Vector3.Lerp(minScale,maxScale, ratio / 2.5f);
        }
    }
}
