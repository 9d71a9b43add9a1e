using System.Collections.Generic;
using UnityEngine;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Utils;

public class SeeThroughObjectsControllerComponent : MonoBehaviour
{
    public GameObject referenceOutline;

    public List<GameObject> exoskeletons;
    public List<GameObject> obstacles;
    public Camera seeThroughCamera;
    public RenderTexture seeThroughTexture;

    // Use this for initialization
    void Start()
    {
        // Sized to the screen once at Start; later resolution changes do not resize it.
        seeThroughTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        seeThroughCamera.targetTexture = seeThroughTexture;

        foreach(var exoskeleton in exoskeletons)
        {
            // Because SetParent keeps local values, (0, 0, -2) becomes the offset from the
            // exoskeleton.
            var outlineGO = Instantiate(referenceOutline, new Vector3(0, 0, -2), Quaternion.identity);
            outlineGO.transform.SetParent(exoskeleton.transform, false);

            // Both the exoskeleton and the outline prefab must carry ExoSkeletonData.
            var unitExoSkeletonData = exoskeleton.GetComponent<ExoSkeletonData>();
            var lightExoSkeletonData = outlineGO.GetComponent<ExoSkeletonData>();
            lightExoSkeletonData.asset = unitExoSkeletonData.asset;
            var outline = outlineGO.GetComponent<ExoSkeletonOutline>();

            outline.referenceExoSkeletonData = unitExoSkeletonData;
            outline.Color = Color.white;

            outlineGO.layer = LayerMask.NameToLayer("SeeThrough");
            outlineGO.SetActive(true);
        }

        foreach (var obstacle in obstacles)
        {
            // Accessing .material gives each obstacle its own material instance.
            obstacle.GetComponent<Renderer>().material.SetTexture("_SeeThroughTex", seeThroughTexture);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
