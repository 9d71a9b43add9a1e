/*
 * Hole mask with two radii. radiusOutside sizes the helper image and bounds the hole for input.
 * Each frame both radii are converted to screen pixels for the material's inner and outer hole
 * values.
 */
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.Tutorial
{
    public class TutorialHoleMaskSoft : MonoBehaviour, ICanvasRaycastFilter
    {
        public float radiusInside;
        public float radiusOutside;
        public RectTransform tmpImage;
        public Image image;
        public RectTransform referenceScaleTransform;
        private Material material;
        private RectTransform rectTransform;

        public void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            tmpImage.sizeDelta = new Vector2(radiusOutside * 2, radiusOutside * 2);
            image = GetComponent<Image>();
            material = new Material(image.material);
            image.material = material;
        }

        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
                return true;

            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out localPos);
            Vector2 pivotDiff = rectTransform.pivot - new Vector2(0.5f, 0.5f);
            Vector2 deltaPos = Vector2.Scale( rectTransform.rect.size, pivotDiff);
            Vector2 newPos = localPos + deltaPos;
            return newPos.magnitude >= radiusOutside;   
        }
        
        /// <summary>
        /// A local radius becomes pixels by placing the reference transform that far right of the
        /// centre, projecting both points and taking the x difference, so the hole follows canvas
        /// scale. The y flip gives the centre a top-left origin; y 300 on a 1080-high screen
        /// becomes 780.
        /// </summary>
        public void LateUpdate()
        {
            referenceScaleTransform.localPosition = new Vector2(radiusOutside, 0);

            Canvas canvas = image.canvas;
            Vector3 center = canvas.worldCamera.WorldToScreenPoint(image.transform.position);
            center.y = Screen.height - center.y;
            Vector3 indicatorPos = canvas.worldCamera.WorldToScreenPoint(referenceScaleTransform.position);
            float newRadius = indicatorPos.x - center.x;
            
            material.SetVector("_CenterPosition", center);
            material.SetFloat("_HoleRadiusOutside", newRadius);

            // The reference is moved again for the inner radius and left there; the centre is
            // recomputed the same way.
            referenceScaleTransform.localPosition = new Vector2(radiusInside, 0);
            
            center = canvas.worldCamera.WorldToScreenPoint(image.transform.position);
            center.y = Screen.height - center.y;
            indicatorPos = canvas.worldCamera.WorldToScreenPoint(referenceScaleTransform.position);
            float newRadiusInside = indicatorPos.x - center.x;
            
            material.SetFloat("_HoleRadiusInside", newRadiusInside);
        }
    }
}
