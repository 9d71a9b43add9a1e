using System.Threading;
using System.Globalization;
using UnityEngine;

// incorrect number and/or date/time formatting when using UGUI

// fix for certain third-party assets that may break
// when using non-invariant cultures.

// TextMeshPro strings parsing

// HTTP requests date formatting

public static class FixCultureRuntime {
  [RuntimeInitializeOnLoadMethod (RuntimeInitializeLoadType.BeforeSceneLoad)]
  static void FixCulture ()
  {
    // Runs before the first scene loads, so formatting and parsing on this thread use the
    // invariant culture, such as 1.5 rather than 1,5.
    Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
  }
}
