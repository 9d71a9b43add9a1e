/*
 * Declares a component type with no members, so it adds no behavior to its object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPiecePosition : MonoBehaviour
{
}
