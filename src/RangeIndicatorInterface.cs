    /*
     * Declares a range indicator shown or updated at a center, range and color, optionally
     * animated.
     */
    using UnityEngine;

    public interface
    RangeIndicatorInterface
    {
        void Hide();
        void Show(Vector3 center, float range, Color color, bool animate = true);
        void UpdateRange(Vector3 center, float range, Color color, bool animate = true);
        void SetColor(Color color);
    }
