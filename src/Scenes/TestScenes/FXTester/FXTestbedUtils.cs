/*
 * Editor helpers for the FX testbed.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Scenes.TestScenes.FXTester
{
    public class FXTestbedUtils
    {
        /// <summary>
        /// Walks up from go to the nearest TRoot, then returns every GameObject under that root
        /// that has a TValue component. GetChildrenRecursive is called with false. With no TRoot
        /// above go, the result is an empty list.
        /// </summary>
        public static IList<GameObject> GetGameObjectsWithComponent<TRoot, TValue>(GameObject go) where TRoot : MonoBehaviour
        {
            TRoot root = go.GetComponentInParent<TRoot>();
            if (root == null)
            {
                return new List<GameObject>();
            }
            return root.transform.GetChildrenRecursive(false)
                .Where(t => t.GetComponent<TValue>() != null)
                .Select(t => t.gameObject).ToList();            
        }

        public static IList<T> GetAssetsWithComponent<T>(string path)
        {            
            return null;
        }
    }
}
