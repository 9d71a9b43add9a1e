/*
 * Contract for showing, updating and hiding a cone-shaped range area, set by center, direction,
 * angle, length, start offset and effect kind.
 */
using UnityEngine;

public interface ConeRangeIndicatorInterface
{
    void Show(Vector3 center, Vector3 direction, float degrees, float length, ConeRangeIndicatorEffectEnum kind, float startOffset);
    void UpdateRange(Vector3 direction, float degrees, float length, ConeRangeIndicatorEffectEnum kind, float startOffset);
    void Hide();
}
public enum ConeRangeIndicatorEffectEnum
{
    Range,
    Good,
    Bad
}
