/*
 * Adds a selection outline to an exoskeleton-rendered unit. Initialize must run before Show, Hide
 * or Delete, because those three methods use the outline it creates. It builds a second
 * exoskeleton from an outline prefab, which shares the unit's asset and follows the unit's own
 * exoskeleton data.
 */
using UnityEngine;
using Elrizo.ExoSkeleton;
using Elrizo.AssetBundles;

namespace Elrizo.Legends.View.Game.Units.Outline
{
    public class EntityExoskeletonOutline : MonoBehaviour, IOutline
    {
        public ExoSkeletonData exoSkeletonData;
        private ExoSkeletonOutline outline;

        public void Initialize(GameObject graphic)
        {
            // The outline is parented under the first ExoSkeletonData found in the graphic, so the
            // graphic must contain one.
            exoSkeletonData = graphic.GetComponentInChildren<ExoSkeletonData>();
            var outlineGO = GameObject.Instantiate(
                AssetBundleManager.LoadAsset<GameObject>("scenario", "OutlinePrefab"),
                exoSkeletonData.transform, false);
            // The local z of 2 places the copy behind the unit's own exoskeleton.
            outlineGO.transform.localPosition = new Vector3(0, 0, 2);
            outlineGO.GetComponent<ExoSkeletonData>().asset = exoSkeletonData.asset;
            outline = outlineGO.GetComponent<ExoSkeletonOutline>();
            outline.referenceExoSkeletonData = exoSkeletonData;
        }

        public void Show(Color color)
        {
            outline.Color = color;
            outline.gameObject.SetActive(true);
            // Update is called right away so that the new color and pose show in the same frame
            // rather than on the next one.
            outline.Update();
        }

        public void Hide()
        {
            outline.gameObject.SetActive(false);
        }

        public void Delete()
        {
            GameObject.Destroy(outline.gameObject);
        }
    }
}
