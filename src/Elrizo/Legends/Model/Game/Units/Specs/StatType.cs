namespace Elrizo.Legends.Model.Game.Units.Specs
{
    /// <summary>
    /// Stat ids by name; ToLowerString gives the id that Stats takes ("health", "health_max").
    /// </summary>
    public enum StatType
    {
        health,
        health_max
    }

    public static class StatTypeExtensions
    {
        public static string ToLowerString(this StatType statType)
        {
            return statType.ToString().ToLowerInvariant();
        }
    }
}
