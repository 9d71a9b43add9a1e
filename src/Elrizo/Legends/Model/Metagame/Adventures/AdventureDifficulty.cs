    /*
     * Declares adventure difficulty and the adventure manager. The manager tracks unlocked and
     * unseen adventures and the tutorial, and creates tutorial or named adventures. It also holds
     * the selected difficulty, whether arena is being played, and the scene to return to after a
     * metagame session.
     */
    using System.Collections.Generic;
    using Elrizo.Battlechest.Client.Utils;
    using Elrizo.Legends.Model.Metagame.Heroes;
    using UnityEngine;
    using Elrizo.Legends.Model.Metagame.Game;
    using Elrizo.Legends.View.Map;
    using Elrizo.Legends.Model.Metagame.Map;
    using Elrizo.Legends.Model.Metagame.Arena;

    namespace Elrizo.Legends.Model.Metagame.Adventures
    {
        public enum AdventureDifficulty
        {
            /// <summary>
            /// Normal is 0, so an unset difficulty reads as Normal; Easy is 1.
            /// </summary>
            Normal,
            Easy
        }

        public interface
        IAdventureManager
        {
            AdventureDefinitionConfig AdventuresConfig { get; }
            public bool IsUnlocked(string id);

            bool NeedsToPlayTutorial();

            void SkipTutorial();

            bool HasNewUnlock();

            List<string> GetUnlockedUnseenAdventures();

            void SetSeenAdventureUnlocked(string adventureId);

            void CreateNewTutorialAdventure();

            void CreateNewAdventure(string adventureId, bool triggerSave = true);

            bool IsCurrentRunTutorial();

            /// <summary>
            /// Get scene we should return to after finished a metagame session.
            /// </summary>
            /// <returns></returns>
            string GetReturnToMetagameScene();
            AdventureDifficulty SelectedAdventureDifficulty {get;set;}
            bool IsPlayingArena { get; }
        }
    }
