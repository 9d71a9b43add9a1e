/*
 * Destroys its own GameObject delay seconds after Start runs.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class AutoRemoveWithDelay : MonoBehaviour
{
    public float delay = 1.0f;
    public void Start()
    {
        Destroy(gameObject, delay);
    }

}
