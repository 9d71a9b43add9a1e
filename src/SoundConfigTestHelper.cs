/*
 * Waits three frames before adding an AudioSource to the main camera.
 */
using System.Collections;
using UnityEngine;

public class SoundConfigTestHelper : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return null;
        yield return null;
        yield return null;
        Camera.main.gameObject.AddComponent<AudioSource>();
    }
}
