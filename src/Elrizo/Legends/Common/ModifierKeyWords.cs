namespace Elrizo.Legends.Common
{
    /// <summary>
    /// Parameter keys of the modifier actions, as written in the ability scripts.
    /// </summary>
    public static class ModifierKeyWords
    {
        public const string Duration = "Duration";
        public const string ModifierName = "ModifierName";
        public const string Params = "Params";
        public const string Refresh = "Refresh";
        public const string Source = "Source";
    }
}
