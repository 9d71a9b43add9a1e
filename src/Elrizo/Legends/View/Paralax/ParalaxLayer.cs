/*
 * Each LateUpdate, offsets this layer from its starting position by the camera's movement since
 * Awake, scaled per axis by speed.
 */
using UnityEngine;

namespace Elrizo.Legends.View.Paralax
{
    public class ParalaxLayer : MonoBehaviour
    { 
        public Camera camera;
        public Vector2 camera0Pos;
        public Vector2 speed;

        public Vector3 layerOrigin;
        void Awake ()
        {
            layerOrigin = transform.position;
            camera0Pos = camera.transform.position;
        }

        void LateUpdate ()
        {
            var deltaCameraPos = (Vector2) camera.transform.position - camera0Pos;
            // Example: a camera move of (10, 4) with speed (0.5, 0) gives an offset of (5, 0). The
            // z value stays at the origin's.
            var layerDelta = new Vector3(deltaCameraPos.x * speed.x, deltaCameraPos.y * speed.y);

            transform.position = layerOrigin + layerDelta;
        }
    }
}
