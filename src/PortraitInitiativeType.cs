    /// <summary>
    /// Names initiative portrait kinds: ally, enemy, other and turn maker.
    /// </summary>
    public enum PortraitInitiativeType
    {
        Ally,
        Enemy,
        Other,
        TurnMaker
    }
