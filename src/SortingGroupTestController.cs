using UnityEngine;
using UnityEngine.Serialization;

public class SortingGroupTestController : MonoBehaviour
{
    [FormerlySerializedAs("camera")]
    public Camera theCamera;

    // Use this for initialization
    void Start()
    {
        theCamera.transparencySortMode = TransparencySortMode.CustomAxis;
        // Transparent objects sort along Y, so lower objects draw over higher ones.
        theCamera.transparencySortAxis = new Vector3(0, 1, 0);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
