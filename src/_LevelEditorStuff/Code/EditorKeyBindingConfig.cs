/*
 * Holds the level editor's shortcut keys as an asset that can be edited in the inspector, together
 * with the modifier keys that make a selection additive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _LevelEditorStuff.Code
{
    [CreateAssetMenu(fileName = "LevelEditorKeyBinding", menuName = "Elrizo/Legends/LevelEditor/DataBinding")]
    public class EditorKeyBindingConfig : ScriptableObject
    {
        public KeyCode Cancel;

        [Tooltip("Flips piece or subpiece")] public KeyCode Flip;

        [Tooltip("Replaces selected piece with one of its generic siblings")]
        public KeyCode ReplacePieceWithGeneric;

        [Tooltip("Replaces selected piece with the last piece type selected in the palette")]
        public KeyCode ReplacePieceWithSelected;

        [Tooltip("Enters or exits the subpiece editor")]
        public KeyCode SubpieceEditor;

        [Tooltip("Changes relative order of subpieces")]
        public KeyCode SubpieceForward;

        [Tooltip("Changes relative order of subpieces")]
        public KeyCode SubpieceBackward;

        [Tooltip("Changes camera")] public KeyCode ChangeCamera;

        [Tooltip("SafeAreas")] public KeyCode SafeAreas;

        [Tooltip("Snap Elements To Grid")] public KeyCode SnapElementsToGrid;

        [Tooltip("Swap Grid Visibility")] public KeyCode SwapGridVisibility;

        [Tooltip("Show/Hide Help")] public KeyCode Help;

        public List<EventModifiers> additiveSelect;

        /// <summary>
        /// Returns true when the event has any listed modifier set, and an empty list never
        /// matches. HasFlag needs every bit of a listed value, so a combined entry such as
        /// Shift|Control matches only when both are held. Separate entries [Shift, Control] match
        /// an event with Shift and Alt held.
        /// </summary>
        public bool IsAdditive(Event theEvent)
        {
            foreach (var modifier in additiveSelect)
            {
                if (theEvent.modifiers.HasFlag(modifier))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
