    /// <summary>
    /// Names how a spline walk runs: once, looping, or ping-pong.
    /// </summary>
    public enum Spline2DWalkerMode
    {
        Once,
        Loop,
        PingPong
    }
