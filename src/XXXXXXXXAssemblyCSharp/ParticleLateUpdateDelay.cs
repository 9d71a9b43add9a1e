/*
 * Update moves the object along x as sin(t) times scale. When useLateUpdate is set, LateUpdate
 * overwrites that position in the same frame with a circle point.
 */
using UnityEngine;

namespace XXXXXXXXAssemblyCSharp
{
    public class ParticleLateUpdateDelay : MonoBehaviour
    {
        public bool useLateUpdate;
        public float scale = 1f;

        private float accumulator = 0f;
        void Update()
        {
            accumulator += Time.deltaTime;
            transform.position = new Vector3(Mathf.Sin(accumulator) * scale, 0, 0);
        }

        void LateUpdate()
        {
            if (!useLateUpdate)
            {
                return;
            }
            // At an accumulator of 0 with a scale of 2, Update places the object at (0,0,0) and
            // this call moves it to (0,2,0).
            transform.position = new Vector3(Mathf.Sin(accumulator) * scale, Mathf.Cos(accumulator) * scale, 0);
        }
    }
}
