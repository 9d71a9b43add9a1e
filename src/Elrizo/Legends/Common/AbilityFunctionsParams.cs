namespace Elrizo.Legends.Common
{
    /// <summary>
    /// Parameter keys of ability actions, as written in the ability scripts.
    /// </summary>
    public static class AbilityFunctionsParams
    {
        public const string Dependant = "Dependant";
        public const string EffectName = "EffectName";
        public const string Flipped = "Flipped";
        public const string Function = "Function";
        public const string Modifier = "Modifier";
        public const string ReplaceAttach = "ReplaceAttach";
        public const string Target = "Target";
    }
}
