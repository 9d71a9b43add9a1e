using UnityEngine;

public class ActionPoint : MonoBehaviour
{
    public GameObject baseGO;
    public GameObject unavailableGO;
    public GameObject remainGO;
    public GameObject costGO;

    // Use this for initialization
    void Awake()
    {
        // Each lookup assumes the named child exists; Find returns null otherwise, and .gameObject
        // then throws.
        baseGO = transform.Find("Base").gameObject;
        remainGO = transform.Find("Remain").gameObject;
        costGO = transform.Find("Cost").gameObject;
        unavailableGO = transform.Find("Unavailable").gameObject;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
