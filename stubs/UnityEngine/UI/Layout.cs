// Stand-in for the engine's UI layout: layout groups, LayoutElement, ContentSizeFitter and LayoutRebuilder, which places children along an axis or in a grid; and ScrollRect.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        public virtual bool ignoreLayout { get; set; }
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
        public virtual float flexibleWidth { get; set; } = -1f;
        public virtual float flexibleHeight { get; set; } = -1f;
        public virtual int layoutPriority { get; set; } = 1;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    public static class LayoutUtility
    {
        // The largest value that the layout elements of the object give (a LayoutElement wins), else its current size.
        static float Get(RectTransform rect, Func<ILayoutElement, float> pick, int axis)
        {
            float best = -1f; int priority = int.MinValue;
            foreach (var e in rect.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = pick(e);
                if (v < 0f) continue;
                if (e.layoutPriority > priority || e.layoutPriority == priority && v > best) { best = v; priority = e.layoutPriority; }
            }
            return best >= 0f ? best : rect.rect.size[axis];
        }
        public static float GetPreferredWidth(RectTransform rect) => Get(rect, e => e.preferredWidth, 0);
        public static float GetPreferredHeight(RectTransform rect) => Get(rect, e => e.preferredHeight, 1);
        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        public static float GetMinWidth(RectTransform rect) => Math.Max(0f, Get(rect, e => e.minWidth, 0));
        public static float GetMinHeight(RectTransform rect) => Math.Max(0f, Get(rect, e => e.minHeight, 1));
        public static float GetFlexibleWidth(RectTransform rect) => rect.GetComponents<ILayoutElement>().Select(e => e.flexibleWidth).DefaultIfEmpty(0f).Max();
        public static float GetFlexibleHeight(RectTransform rect) => rect.GetComponents<ILayoutElement>().Select(e => e.flexibleHeight).DefaultIfEmpty(0f).Max();
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => transform.Children.OfType<RectTransform>()
            .Where(c => c.gameObject.activeInHierarchy && !c.GetComponents<ILayoutIgnorer>().Any(i => i.ignoreLayout)).ToList();
        protected Vector2 m_Preferred;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float preferredWidth { get { CalculateLayoutInputHorizontal(); return m_Preferred.x; } }
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight { get { CalculateLayoutInputVertical(); return m_Preferred.y; } }
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        // Places a child with its top-left corner at pos (measured from the group's top-left) and the given size.
        protected void SetChildAlongAxis(RectTransform child, int axis, float pos, float size)
        {
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            var sd = child.sizeDelta; sd[axis] = size; child.sizeDelta = sd;
            var ap = child.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * child.pivot.x : -pos - size * (1f - child.pivot.y);
            child.anchoredPosition = ap;
        }
        protected void SetChildAlongAxis(RectTransform child, int axis, float pos) => SetChildAlongAxis(child, axis, pos, child.rect.size[axis]);
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
        public bool reverseArrangement { get; set; }
        protected abstract int Axis { get; }

        float Size(RectTransform c, int axis, bool control) => control ? LayoutUtility.GetPreferredSize(c, axis) : c.rect.size[axis];
        public override void CalculateLayoutInputHorizontal() => m_Preferred = Measure();
        public override void CalculateLayoutInputVertical() => m_Preferred = Measure();
        Vector2 Measure()
        {
            var kids = rectChildren;
            int a = Axis, o = 1 - a;
            float along = 0f, across = 0f;
            foreach (var c in kids) { along += Size(c, a, a == 0 ? childControlWidth : childControlHeight); across = Math.Max(across, Size(c, o, o == 0 ? childControlWidth : childControlHeight)); }
            along += Math.Max(0, kids.Count - 1) * spacing;
            var r = new Vector2();
            r[a] = along + (a == 0 ? padding.horizontal : padding.vertical);
            r[o] = across + (o == 0 ? padding.horizontal : padding.vertical);
            return r;
        }
        public override void SetLayoutHorizontal() => Arrange(0);
        public override void SetLayoutVertical() => Arrange(1);
        void Arrange(int axis)
        {
            var kids = rectChildren;
            if (reverseArrangement) kids.Reverse();
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            bool expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
            float inner = rectTransform.rect.size[axis] - (axis == 0 ? padding.horizontal : padding.vertical);
            float start = axis == 0 ? padding.left : padding.top;
            if (axis == Axis)
            {
                float pos = start;
                float extra = expand && kids.Count > 0 ? Math.Max(0f, inner - Measure()[axis] + (axis == 0 ? padding.horizontal : padding.vertical)) / kids.Count : 0f;
                foreach (var c in kids)
                {
                    float size = Size(c, axis, control) + (control ? extra : 0f);
                    SetChildAlongAxis(c, axis, pos, size);
                    pos += size + spacing;
                }
            }
            else
                foreach (var c in kids) SetChildAlongAxis(c, axis, start, control && expand ? inner : Size(c, axis, control));
        }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int Axis => 0; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int Axis => 1; }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        int Columns(int count)
        {
            if (constraint == Constraint.FixedColumnCount) return Math.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Math.Max(1, (count + constraintCount - 1) / Math.Max(1, constraintCount));
            float w = rectTransform.rect.width - padding.horizontal + spacing.x;
            return Math.Max(1, (int)Math.Floor(w / (cellSize.x + spacing.x) + 0.001f));
        }
        public override void CalculateLayoutInputHorizontal() => Measure();
        public override void CalculateLayoutInputVertical() => Measure();
        void Measure()
        {
            int n = rectChildren.Count, cols = Math.Min(Columns(n), Math.Max(1, n)), rows = (n + cols - 1) / cols;
            m_Preferred = new Vector2(padding.horizontal + cols * cellSize.x + Math.Max(0, cols - 1) * spacing.x, padding.vertical + rows * cellSize.y + Math.Max(0, rows - 1) * spacing.y);
        }
        public override void SetLayoutHorizontal() => Arrange();
        public override void SetLayoutVertical() => Arrange();
        void Arrange()
        {
            var kids = rectChildren;
            int cols = Columns(kids.Count);
            for (int i = 0; i < kids.Count; i++)
            {
                int x = startAxis == Axis.Horizontal ? i % cols : i / Math.Max(1, (kids.Count + cols - 1) / cols);
                int y = startAxis == Axis.Horizontal ? i / cols : i % Math.Max(1, (kids.Count + cols - 1) / cols);
                SetChildAlongAxis(kids[i], 0, padding.left + x * (cellSize.x + spacing.x), cellSize.x);
                SetChildAlongAxis(kids[i], 1, padding.top + y * (cellSize.y + spacing.y), cellSize.y);
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        void Fit(int axis, FitMode mode)
        {
            if (mode == FitMode.Unconstrained) return;
            var rt = (RectTransform)transform;
            float size = mode == FitMode.MinSize ? (axis == 0 ? LayoutUtility.GetMinWidth(rt) : LayoutUtility.GetMinHeight(rt)) : LayoutUtility.GetPreferredSize(rt, axis);
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }
        public virtual void SetLayoutHorizontal() => Fit(0, horizontalFit);
        public virtual void SetLayoutVertical() => Fit(1, verticalFit);
    }

    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public static class LayoutRebuilder
    {
        // Children first, then this object: sizes (self controllers) and places (groups), horizontally then vertically.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (var child in layoutRoot.Children.OfType<RectTransform>().ToArray())
                if (child.gameObject.activeInHierarchy) ForceRebuildLayoutImmediate(child);
            var controllers = layoutRoot.GetComponents<ILayoutController>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var c in controllers.OfType<ILayoutSelfController>()) c.SetLayoutHorizontal();
            foreach (var c in controllers.OfType<ILayoutGroup>()) c.SetLayoutHorizontal();
            foreach (var c in controllers.OfType<ILayoutSelfController>()) c.SetLayoutVertical();
            foreach (var c in controllers.OfType<ILayoutGroup>()) c.SetLayoutVertical();
        }
        public static void MarkLayoutForRebuild(RectTransform rect) => ForceRebuildLayoutImmediate(rect);
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, IInitializePotentialDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        protected RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

        // 0 when the content's lower/left edge meets the view's, 1 when its upper/right edge does.
        float Get(int axis)
        {
            if (content == null) return 0f;
            float contentMin = content.localPosition[axis] + content.rect.min[axis], view = viewRect.rect.size[axis], hidden = content.rect.size[axis] - view;
            if (hidden <= 0f) return 0f;
            return (viewRect.rect.min[axis] - contentMin) / hidden;
        }
        void Set(int axis, float value)
        {
            if (content == null) return;
            float hidden = content.rect.size[axis] - viewRect.rect.size[axis];
            float contentMin = viewRect.rect.min[axis] - value * Math.Max(0f, hidden);
            var lp = content.localPosition;
            float delta = contentMin - (lp[axis] + content.rect.min[axis]);
            if (Math.Abs(delta) < 1e-4f) return;
            lp[axis] += delta;
            content.localPosition = lp;
            onValueChanged.Invoke(normalizedPosition);
        }
        public float horizontalNormalizedPosition { get => Get(0); set => Set(0, value); }
        public float verticalNormalizedPosition { get => Get(1); set => Set(1, value); }
        public Vector2 normalizedPosition { get => new Vector2(Get(0), Get(1)); set { Set(0, value.x); Set(1, value.y); } }
        public void StopMovement() => velocity = Vector2.zero;
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData) { }
        public virtual void Rebuild(CanvasUpdate executing) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }
        public ScaleMode uiScaleMode { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public Unit physicalUnit { get; set; } = Unit.Points;
        public float fallbackScreenDPI { get; set; } = 96f;
        public float defaultSpriteDPI { get; set; } = 96f;
        public float dynamicPixelsPerUnit { get; set; } = 1f;
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None, TwoD, ThreeD, All }
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }
        public override Camera eventCamera { get { var c = GetComponent<Canvas>(); return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera; } }
        // No pointer is here to hit anything.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}
