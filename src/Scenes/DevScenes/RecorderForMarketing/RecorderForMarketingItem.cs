/*
 * Keeps a prefab, a bounds box and a frame count for one recorded item. Start fires startEvent,
 * which can be wired to BasicInstantiate. CopyName renames the object after its prefab.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.DevScenes.RecorderForMarketing
{
    public class RecorderForMarketingItem : MonoBehaviour
    {
        public GameObject prefab;
        public BoxCollider2D bounds;
        public int frames;

        public UnityEvent startEvent;

        public void BasicInstantiate()
        {
            // The position is in world space and the new object is parented to this item, so the
            // prefab appears at the world origin under it.
            GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity, this.transform);
        }

        private void Start()
        {
            startEvent.Invoke();
        }

        /// <summary>
        /// Runs from the component's context menu in the inspector.
        /// </summary>
        [ContextMenu("CopyName")]
        public void CopyName()
        {
            this.name = prefab.name;
        }
    }
}
