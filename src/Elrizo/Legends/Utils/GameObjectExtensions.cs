using UnityEngine;

namespace Elrizo.Legends.Utils
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The object's component of type T, added first when it has none.
        /// </summary>
        public static T AddComponentIfMissing<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Puts the object and everything below it on the named layer.
        /// </summary>
        public static void MoveToLayer(this GameObject gameObject, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform.GetChildrenRecursive())
            {
                child.gameObject.layer = layer;
            }
        }
    }
}
