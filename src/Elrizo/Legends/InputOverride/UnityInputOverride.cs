/*
 * Maps virtual input names such as Submit, Cancel, Pause and Zoom to lists of Unity joystick
 * button and axis names for each platform. InitMappings builds one table per platform and then
 * calls SetInputMappings, which copies one table reference into the shared static mapping field
 * based on Application.platform and, on macOS, the activeJoystick name. GetMappings reads only
 * from that selected table. Init only writes an error to the log and does not build or select any
 * table.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Elrizo.Legends.InputOverride
{
  public static class UnityInputOverride
  {
      private static bool _inited = false;
      private static bool _enabled = false;
      private static bool _joysticksEnabled = false;
      /// <summary>
      /// The table chosen for the running platform. It is null until SetInputMappings runs, or when
      /// the platform has no table, and in either case GetMappings returns null for every name.
      /// </summary>
      private static Dictionary<string, List<string>> mapping;
      /// <summary>
      /// Each table is keyed by virtual name, and each value lists one or more Unity input names,
      /// so one action can answer to several buttons.
      /// </summary>
      private static Dictionary<string, List<string>> mappingWindowsX360;
      private static Dictionary<string, List<string>> mappingAppleMac;
      private static Dictionary<string, List<string>> mappingAppleMFI;
      private static Dictionary<string, List<string>> mappingAppleNimbus;

      /// <summary>
      /// Read only on macOS, where a name containing "Nimbus+" selects the Nimbus table. While it
      /// is null, the default Mac table is used.
      /// </summary>
      private static string activeJoystick = null;

      public static bool enabled => _enabled;
      public static bool joysticksEnabled => _joysticksEnabled;

      public static void Init()
      {
          Debug.LogError("UnityInputOverride has been disabled with a DISABLE_UNITY_INPUT_OVERRIDE. Cannot Init()");
      }

      /// <summary>
      /// Creates fresh instances of all four tables and then selects one, so calling it again
      /// discards any changes made to the previous tables.
      /// </summary>
      private static void InitMappings()
      {
          mappingWindowsX360 = new Dictionary<string, List<string>>();
          mappingWindowsX360["Submit"] = new List<string> { "joystick button 0" };
          mappingWindowsX360["Cancel"] = new List<string> { "joystick button 1" };
          mappingWindowsX360["Pause"] = new List<string> { "joystick button 3" };
          mappingWindowsX360["Zoom"] = new List<string> { "Axis5" };

          mappingAppleMac = new Dictionary<string, List<string>>();
          mappingAppleMac["Submit"] = new List<string> { "joystick button 1" };
          mappingAppleMac["Cancel"] = new List<string> { "joystick button 2" };
          // Both buttons count as Pause, so GetMappings("Pause") returns a two-element list on the
          // default Mac table.
          mappingAppleMac["Pause"] = new List<string> { "joystick button 3", "joystick button 5" };
          mappingAppleMac["Zoom"] = new List<string> { "Axis4" };

          mappingAppleNimbus = new Dictionary<string, List<string>>();
          mappingAppleNimbus["Submit"] = new List<string> { "joystick button 4" };
          mappingAppleNimbus["Cancel"] = new List<string> { "joystick button 5" };
          mappingAppleNimbus["Pause"] = new List<string> { "joystick button 7" };
          mappingAppleNimbus["Zoom"] = new List<string> { "Axis4" };
          // Only the Nimbus table defines Vertical, so on other platforms GetMappings("Vertical")
          // returns null.
          mappingAppleNimbus["Vertical"] = new List<string> { "Axis2" };

          mappingAppleMFI = new Dictionary<string, List<string>>();
          mappingAppleMFI["Submit"] = new List<string> { "joystick button 14" };
          mappingAppleMFI["Cancel"] = new List<string> { "joystick button 0", "joystick button 13" };
          mappingAppleMFI["Pause"] = new List<string> { "joystick button 12", "joystick button 15" };
          mappingAppleMFI["Zoom"] = new List<string> { "Axis4" };

          SetInputMappings();
      }

      private static void SetInputMappings()
      {
          // Player and Editor share a table on Windows and on macOS, tvOS shares one with iPhone,
          // and every other platform sets mapping to null.
          switch (Application.platform)
          {
              case RuntimePlatform.WindowsPlayer:
              case RuntimePlatform.WindowsEditor:

                  Debug.Log("UnityInputOverride: loading Windows Xbox 360 button mapping");
                  mapping = mappingWindowsX360;
                  break;

              case RuntimePlatform.OSXPlayer:
              case RuntimePlatform.OSXEditor:
                  // The Mac choice reflects activeJoystick as it is at the time of this call. A
                  // later change of joystick only takes effect if the mappings are selected again.
                  if (activeJoystick != null && activeJoystick.Contains("Nimbus+"))
                  {
                      Debug.Log("UnityInputOverride: loading Apple Mac Nimbus+ button mapping");
                      mapping = mappingAppleNimbus;
                      // Leaving the switch here keeps the default Mac assignment below from
                      // overwriting the Nimbus table.
                      break;
                  }

                  Debug.Log("UnityInputOverride: loading Apple Mac Default button mapping");
                  mapping = mappingAppleMac;
                  break;

              case RuntimePlatform.tvOS:
              case RuntimePlatform.IPhonePlayer:
                  Debug.Log("UnityInputOverride: loading Apple MFI button mapping");
                  mapping = mappingAppleMFI;
                  break;
              default:
                  Debug.Log("UnityInputOverride: not loading any button mapping");
                  mapping = null;
                  break;
          }
      }

      /// <summary>
      /// Returns the table's own list, not a copy, so a caller that edits it edits the mapping. It
      /// returns null when no table is selected or the name is absent.
      /// </summary>
      public static List<string> GetMappings(string virtualName)
      {
          if (mapping != null && mapping.ContainsKey(virtualName))
              return mapping[virtualName];
          return null;
      }

      public static void UpdateActiveJoystickMapping()
      {
      }
  }
}
