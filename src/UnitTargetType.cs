    /// <summary>
    /// Names target kinds: friendly unit, enemy unit, or target.
    /// </summary>
    public enum UnitTargetType
    {
        FriendlyUnit,
        EnemyUnit,
        Target
    }
