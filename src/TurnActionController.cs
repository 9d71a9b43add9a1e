/*
 * Tracks game activity reported through Tick to decide when a turn's actions have settled. Each
 * tick that is not info-only moves a timestamp, and the turn counts as finished once waitTime has
 * passed since then and a full frame has gone by without action. Tick records are kept for the
 * current frame only: the list is emptied the first time Tick or TickInfos is used in a new frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TurnActionController
{
    /// <summary>
    /// Starting far in the past makes the turn read as finished before any tick arrives.
    /// </summary>
    private float timestamp = -999;
    private float waitTime = 0.2f; // 200ms
    private float waitTimeMiniPause = 0.0833333358f; // 4 frames at 1/48 = 1/12 sec = 0.0833333358sec
    private float microWaitTime = 0.1f; // 100ms

    public bool logTickSources = false;

    private List<TickInfo> tickInfos = new List<TickInfo>();
    private int tickInfosLastFrame = -1;

    private int tickInfoLastFrameWithAction = -1;

    public enum TickInfoType {
        ActiveUnit, Unit, Target, Affected, Projectile, FX, Candidate, PriorityCenter, CameraIgnore
    }

    [Serializable]
    public struct TickInfo
    {
        public Vector3 position;
        public TickInfoType type;
        public bool infoOnly;
        public GameObject referenceGameobject;
        public bool isMicroPause;
        public string stackTrace;
    }

    public bool TurnActionFinished {
        get {
            // Logs only at very high time scales, where each frame spans a lot of game time.
            if(Time.timeScale > 50f) {
                Debug.Log(string.Format("TICK: TimeSinceLastAction {0} - Delta: {1} - frameCount:{2} - tickInfoLastFrameWithAction:{3}",
                    TimeSinceLastAction, Time.deltaTime, Time.frameCount, tickInfoLastFrameWithAction));
            }

            // With the last action at frame 100, this holds only from frame 102 on.
            return TimeSinceLastAction > waitTime && Time.frameCount > tickInfoLastFrameWithAction + 1;
        }
    }

    public bool TurnMiniPauseDetected {
        get {
            return TimeSinceLastAction > waitTimeMiniPause && Time.frameCount > tickInfoLastFrameWithAction + 1;
        }
    }

    public float TimeSinceLastAction {
        get {
            return Time.timeSinceLevelLoad - timestamp;
        }
    }

    public void Tick(TickInfo tickInfo)
    {
        CheckTickInfoClear();

        if (logTickSources)
        {
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(true);
            tickInfo.stackTrace = stackTrace.ToString();
        }

        tickInfos.Add(tickInfo);

        if (!tickInfo.infoOnly)
        {
            if (tickInfo.isMicroPause) {
                // Leaves only microWaitTime of quiet to wait: at t=10, 10 - 0.2 + 0.1 = 9.9, so
                // the turn can finish at about 10.1. Math.Max keeps a later full-action timestamp
                // from moving back.
                float targetTime = Time.timeSinceLevelLoad - waitTime + microWaitTime;
                timestamp = Math.Max(timestamp, targetTime);
            } else {
                timestamp = Time.timeSinceLevelLoad;
            }
            tickInfoLastFrameWithAction = Time.frameCount;
        }
    }

    private void CheckTickInfoClear() {
        if (Time.frameCount != tickInfosLastFrame)
        {
            tickInfos.Clear();
            tickInfosLastFrame = Time.frameCount;
        }
    }

    public List<TickInfo> TickInfos {
        get {
            CheckTickInfoClear();
            return tickInfos;
        }
    }

    public float Timestamp => timestamp;
}
