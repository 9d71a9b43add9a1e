/*
 * Stores a Selectable's original colors and sprites for ButtonStatesBehavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonStatesBehaviorMarker : MonoBehaviour
{
	public ColorBlock initialColorBlock;

	public SpriteState initialSpriteState;
}
