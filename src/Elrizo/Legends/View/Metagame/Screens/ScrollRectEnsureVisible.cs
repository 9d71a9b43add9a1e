using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens
{
    /// <summary>
    /// Scrolls a ScrollRect so that a chosen item sits in the middle of the view, as far as the
    /// content allows; used when focus navigation selects an item outside the view.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectEnsureVisible : MonoBehaviour
    {
        public float animTime = 0.15f;

        private ScrollRect scrollRect;
        private Tweener tween;

        void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
        }

        /// <summary>
        /// Only the axes the ScrollRect scrolls on move; the end position is clamped to the
        /// content's limits.
        /// </summary>
        public void CenterOnItem(RectTransform target)
        {
            RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
            RectTransform content = scrollRect.content;

            Vector2 itemPosition = viewport.InverseTransformPoint(target.position);
            Vector2 viewportCenter = new Vector2((0.5f - viewport.pivot.x) * viewport.rect.width,
                (0.5f - viewport.pivot.y) * viewport.rect.height);
            Vector2 delta = viewportCenter - itemPosition;
            if (!scrollRect.horizontal)
                delta.x = 0f;
            if (!scrollRect.vertical)
                delta.y = 0f;

            if (tween != null)
                tween.Kill();
            scrollRect.StopMovement();

            Vector2 startPosition = content.anchoredPosition;
            content.anchoredPosition = startPosition + delta;
            scrollRect.normalizedPosition = new Vector2(Mathf.Clamp01(scrollRect.normalizedPosition.x),
                Mathf.Clamp01(scrollRect.normalizedPosition.y));
            Vector2 endPosition = content.anchoredPosition;
            content.anchoredPosition = startPosition;

            tween = content.DOAnchorPos(endPosition, animTime);
        }
    }
}
