using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Metagame.Heroes;

namespace Elrizo.Legends.Model.Metagame.Dialogs.Challenges
{
    /// <summary>
    /// A challenge thrown with dice: every hero that meets the requirement throws one die.
    /// PreCalc picks the heroes and prepares the dice, the dice scene writes each die's success,
    /// and Calc reads them: a Doom die that succeeds dooms one successful hero die, and the
    /// challenge succeeds when a successful die is left that is not doomed.
    /// </summary>
    public class DiceChallenge : Challenge
    {
        public class DiceResult
        {
            public enum DiceKind
            {
                Hero,
                Doom
            }

            public DiceKind kind;

            /// <summary>
            /// How many of the die's six faces succeed.
            /// </summary>
            public int successFaces;

            public bool success;
            public bool doomed;
        }

        /// <summary>
        /// Default success faces of a hero's die.
        /// </summary>
        public const int HERO_SUCCESS_FACES = 3;

        /// <summary>
        /// Called with a tag matcher for each hero; a null requirement lets every hero take part.
        /// </summary>
        public Func<Func<string, bool>, bool> requirementFunc;

        private List<Hero> heroes = new List<Hero>();
        public List<DiceResult> diceResults = new List<DiceResult>();

        /// <summary>
        /// The heroes that throw; setting them prepares one hero die each (forcing a disabled
        /// response sets every hero).
        /// </summary>
        public List<Hero> heroesContributing
        {
            get { return heroes; }
            set
            {
                heroes = value;
                diceResults = heroes
                    .Select(hero => new DiceResult {kind = DiceResult.DiceKind.Hero, successFaces = HERO_SUCCESS_FACES})
                    .ToList();
            }
        }

        public void PreCalc()
        {
            heroesContributing = MetagameManager.instance.HeroManager.GetAllHeroes()
                .Where(hero => requirementFunc == null || requirementFunc(hero.MatchesTag))
                .ToList();
            Result = null;
        }

        public void Calc()
        {
            foreach (var diceResult in diceResults)
            {
                diceResult.doomed = false;
            }

            int dooms = diceResults.Count(diceResult => diceResult.kind == DiceResult.DiceKind.Doom && diceResult.success);
            foreach (var diceResult in diceResults.Where(diceResult => diceResult.kind != DiceResult.DiceKind.Doom && diceResult.success))
            {
                if (dooms == 0)
                {
                    break;
                }
                diceResult.doomed = true;
                dooms--;
            }

            bool success = diceResults.Any(diceResult => diceResult.kind != DiceResult.DiceKind.Doom && diceResult.success && !diceResult.doomed);
            Result = success ? "success" : "failure";
        }
    }
}
