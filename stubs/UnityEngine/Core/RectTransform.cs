// Stand-in for the engine's RectTransform: a Transform with anchors, pivot and size, and the rectangle they make.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Setting anchors or size here sends no OnRectTransformDimensionsChange, which Unity sends
        /// to the object's components when its rectangle changes.
        /// </summary>
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot
        {
            get => m_Pivot;
            set { var s = rect.size; var d = value - m_Pivot; m_Pivot = value; anchoredPosition += new Vector2(d.x * s.x, d.y * s.y); }
        }

        Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0f, 0f, Screen.width, Screen.height);

        // The pivot's place relative to the anchor reference point (anchors weighted by the pivot).
        public Vector2 anchoredPosition
        {
            get
            {
                var pr = ParentRect.size;
                var anchorRef = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x) * pr.x, Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y) * pr.y);
                var parentPivot = parent is RectTransform p ? new Vector2(p.pivot.x * pr.x, p.pivot.y * pr.y) : Vector2.zero;
                return (Vector2)localPosition - (anchorRef - parentPivot);
            }
            set
            {
                var pr = ParentRect.size;
                var anchorRef = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x) * pr.x, Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y) * pr.y);
                var parentPivot = parent is RectTransform p ? new Vector2(p.pivot.x * pr.x, p.pivot.y * pr.y) : Vector2.zero;
                var v = value + anchorRef - parentPivot;
                localPosition = new Vector3(v.x, v.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect.size;
                var size = new Vector2((m_AnchorMax.x - m_AnchorMin.x) * pr.x + m_SizeDelta.x, (m_AnchorMax.y - m_AnchorMin.y) * pr.y + m_SizeDelta.y);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set { var d = value - offsetMin; m_SizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set { var d = value - offsetMax; m_SizeDelta += d; anchoredPosition += Vector2.Scale(d, m_Pivot); }
        }
        /// <summary>
        /// Empty in this stub, unlike Unity, where it recomputes the rectangle at once; here rect
        /// and anchoredPosition are worked out on every read.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        // The rectangle's corners in world space: bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            var m = localToWorldMatrix;
            fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin));
        }
    }
}
