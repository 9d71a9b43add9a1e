/*
 * Shakes the shared CameraBase once when this object starts, if that instance exists.
 */
using UnityEngine;
using Elrizo.Legends.Utils;

public class FXMegaShakeCamera : MonoBehaviour
{

    void Start()
    {
        if (CameraBase.IsInstanceValid)
        {
            CameraBase.Instance.ShakeCamera();
        }
    }
}
