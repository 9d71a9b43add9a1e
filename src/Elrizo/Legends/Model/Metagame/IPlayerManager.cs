    /*
     * Declares player level, xp, xp per level, and gaining xp.
     */
    namespace Elrizo.Legends.Model.Metagame
    {
        public interface
        IPlayerManager
        {
            int Level { get; }
            int XP { get; }
            int XPPerLevel { get; }

            void GainXP(int xp);
        }
    }
