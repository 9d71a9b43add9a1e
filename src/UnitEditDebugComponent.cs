using UnityEngine;


public class UnitEditDebugComponent : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Puts this object first in its parent's child order.
        transform.SetAsFirstSibling();
    }
}
