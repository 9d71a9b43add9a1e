/*
 * Hides the assigned dummy object when the component wakes, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PaletteDummyHandler : MonoBehaviour
{
    public GameObject dummyContent;

    private void Awake()
    {
        dummyContent.SetActive(false);
    }
}
