    /// <summary>
    /// Holds a skill's title, description, cooldown text and apCost.
    /// </summary>
    public struct
        SkillInfoData
    {
        public string title;
        public string description;
        public string cooldownInfo;
        public int apCost;
    }
