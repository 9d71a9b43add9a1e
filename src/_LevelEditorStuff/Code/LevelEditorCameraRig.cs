/*
 * Switches among a list of camera objects; NextCamera leaves only the next camera in the list
 * active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _LevelEditorStuff.Code
{
    public class LevelEditorCameraRig : MonoBehaviour
    {
        public List<GameObject> cameras;

        public string ActiveCameraName => cameras[ActiveCameraIndex].gameObject.name;

        /// <summary>
        /// Index of the first camera whose own object is active, or -1 if none is; ActiveCameraName
        /// then fails on the -1 index.
        /// </summary>
        private int ActiveCameraIndex => cameras.FindIndex(o => o.activeSelf);

        [ContextMenu("SwapCamera")]
        public void NextCamera()
        {
            // The index is read before all cameras are deactivated. With three cameras and index 2
            // the next is 0, and with none active, -1 becomes 0.
            var index = ActiveCameraIndex;
            cameras.ForEach(o => { o.SetActive(false); });
            cameras[(index + 1) % cameras.Count].SetActive(true);
        }
    }
}
