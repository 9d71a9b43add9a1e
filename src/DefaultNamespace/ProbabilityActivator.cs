/*
 * On Awake, the object stays active with the given probability and is deactivated otherwise; a
 * probability of 1 keeps it active every time.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DefaultNamespace
{
    public class ProbabilityActivator : MonoBehaviour
    {
        public float probability = 0.5f;

        public void Awake()
        {
            var roll = Random.Range(0f, 1f) <= probability;
            gameObject.SetActive(roll);
        }
    }
}
