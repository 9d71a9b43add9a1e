    /*
     * Declares one cinematic step: Run executes it with the CinematicManager, and IsDone reports
     * separately whether it has finished.
     */
    using Elrizo.Legends.Controller;
    using Elrizo.Legends.Model.Metagame.Encounters;
    using Elrizo.Legends.Model.Metagame.Map;
    using Elrizo.Legends.Services.Platform;
    using Elrizo.Legends.View.Metagame.Screens;
    using Elrizo.Legends.View.Screens;

    namespace Elrizo.Legends.Model.Metagame
    {
        public interface
        CinematicItem
        {
            public void Run(CinematicManager manager);
            public bool IsDone();
        }
    }
