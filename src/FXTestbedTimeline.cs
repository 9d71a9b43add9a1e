/*
 * Fires a list of UnityEvents in order, each one a set delay after the previous one, starting when
 * Execute is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class FXTestbedTimeline : MonoBehaviour {
  public List<TimelineItem> timeline;
  [System.NonSerialized] public bool running = false;
  [System.NonSerialized] public float startTime;
  [System.NonSerialized] public int currentItemIndex;

  public void Execute() {
    startTime = Time.time;
    currentItemIndex = 0;
    running = true;
    CalcTime();
    RunItems();
  }

  /// <summary>
  /// Turns relative delays into cumulative times. Delays 0.5, 1 and 0 give 0.5, 1.5 and 1.5, so the
  /// last two fire in the same frame.
  /// </summary>
  public void CalcTime() {
    var time = 0f;
    foreach (var item in timeline) {
      time += item.relativeTime;
      item.time = time;
    }
  }

  public void Update() {
    if (!running) return;
    RunItems();
  }

  private void RunItems() {
    var diff = Time.time - startTime;
    while (currentItemIndex < timeline.Count) {
      var item = timeline[currentItemIndex];
      // An item fires only once elapsed time strictly exceeds its time, so even a zero-delay item
      // waits for a later frame.
      if (item.time >= diff) break;
      item.theEvent.Invoke();
      currentItemIndex++;
    }

    // An empty timeline also stops here at once.
    if (currentItemIndex == timeline.Count) {
      running = false;
    }
  }

  [System.Serializable]
  public class TimelineItem {
    public UnityEvent theEvent;
    public float relativeTime;
    [System.NonSerialized] public float time;
  }
}
