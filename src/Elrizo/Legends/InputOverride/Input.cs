using System;
using UnityEngine;

namespace Elrizo.Legends.InputOverride
{
  /// <summary>
  /// The input the game controller code reads: the engine's input, plus a check for keyboard keys
  /// alone. Controller mappings come from UnityInputOverride, which this build leaves disabled.
  /// </summary>
  public static class Input
  {
      /// <summary>
      /// Key codes below this one are keyboard keys; mouse buttons and joystick buttons follow it.
      /// </summary>
      private const int FirstNonKeyboardKeyCode = 323;

      public static Vector3 mousePosition => UnityEngine.Input.mousePosition;
      public static Vector2 mouseScrollDelta => UnityEngine.Input.mouseScrollDelta;
      public static bool mousePresent => UnityEngine.Input.mousePresent;
      public static bool touchSupported => UnityEngine.Input.touchSupported;
      public static int touchCount => UnityEngine.Input.touchCount;
      public static UnityEngine.Touch[] touches => UnityEngine.Input.touches;
      public static bool anyKey => UnityEngine.Input.anyKey;
      public static bool anyKeyDown => UnityEngine.Input.anyKeyDown;

      public static UnityEngine.Touch GetTouch(int index) => UnityEngine.Input.GetTouch(index);
      public static bool GetKeyDown(KeyCode key) => UnityEngine.Input.GetKeyDown(key);
      public static bool GetButton(string buttonName) => UnityEngine.Input.GetButton(buttonName);
      public static bool GetButtonDown(string buttonName) => UnityEngine.Input.GetButtonDown(buttonName);
      public static bool GetButtonUp(string buttonName) => UnityEngine.Input.GetButtonUp(buttonName);
      public static float GetAxis(string axisName) => UnityEngine.Input.GetAxis(axisName);
      public static float GetAxisRaw(string axisName) => UnityEngine.Input.GetAxisRaw(axisName);
      public static bool GetMouseButton(int button) => UnityEngine.Input.GetMouseButton(button);
      public static bool GetMouseButtonDown(int button) => UnityEngine.Input.GetMouseButtonDown(button);
      public static bool GetMouseButtonUp(int button) => UnityEngine.Input.GetMouseButtonUp(button);
      public static string[] GetJoystickNames() => UnityEngine.Input.GetJoystickNames();

      /// <summary>
      /// True while any keyboard key is held; mouse and joystick buttons do not count.
      /// </summary>
      public static bool IsAnyKeyboardKeyPressed()
      {
          if (!UnityEngine.Input.anyKey)
              return false;
          foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
          {
              if ((int)key < FirstNonKeyboardKeyCode && UnityEngine.Input.GetKey(key))
                  return true;
          }
          return false;
      }
  }
}
