using UnityEngine;

/// <summary>
/// Has no behaviour of its own; only Start exists and it is empty.
/// </summary>
public class DestroyGOOnEndClip : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
}
