    /*
     * Declares a tunnel range indicator shown or updated from a center, direction, angle in
     * degrees, length, effect kind and start offset, and hidden.
     */
    using UnityEngine;

    public interface
    TunnelRangeIndicatorInterface
    {
        void Show(Vector3 center, Vector3 direction, float degrees, float length, ConeRangeIndicatorEffectEnum kind, float startOffset);
        void UpdateRange(Vector3 center, Vector3 direction, float degrees, float length, ConeRangeIndicatorEffectEnum kind, float startOffset);
        void Hide();
    }
