/*
 * Makes a UI image block input everywhere except a circular hole. Each frame it feeds the hole's
 * screen-space centre and pixel radius to a per-instance copy of the image's material.
 */
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends.Tutorial
{
    public class TutorialHoleMask : MonoBehaviour, ICanvasRaycastFilter
    {
        public float radius;
        public RectTransform tmpImage;
        public Image image;
        public RectTransform referenceScaleTransform;
        private Material material;
        private RectTransform rectTransform;

        public void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            tmpImage.sizeDelta = new Vector2(radius * 2, radius * 2);
            image = GetComponent<Image>();
            // Copying the material keeps the shader values set in LateUpdate from changing other
            // images that share it.
            material = new Material(image.material);
            image.material = material;
        }

        /// <summary>
        /// Returning true blocks the hit. The point is first shifted so the rect's centre is the
        /// origin: with pivot (0,0) and size 200x100, local (100,50) becomes (0,0). Points at
        /// radius or beyond are blocked, and touches inside the hole pass through. A disabled mask
        /// blocks everywhere.
        /// </summary>
        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
                return true;

            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out localPos);
            Vector2 pivotDiff = rectTransform.pivot - new Vector2(0.5f, 0.5f);
            Vector2 deltaPos = Vector2.Scale( rectTransform.rect.size, pivotDiff);
            Vector2 newPos = localPos + deltaPos;
            Vector2 sizeDel = newPos;
            return sizeDel.magnitude >= radius;   
        }
        
        public void LateUpdate()
        {
            referenceScaleTransform.localPosition = new Vector2(radius, 0);

            Canvas canvas = image.canvas;
            Vector3 center = canvas.worldCamera.WorldToScreenPoint(image.transform.position);
            center.y = Screen.height - center.y;
            Vector3 indicatorPos = canvas.worldCamera.WorldToScreenPoint(referenceScaleTransform.position);
            float newRadius = indicatorPos.x - center.x;

            material.SetVector("_CenterPosition", center);
            material.SetFloat("_HoleRadius", newRadius);
        }
    }
}
