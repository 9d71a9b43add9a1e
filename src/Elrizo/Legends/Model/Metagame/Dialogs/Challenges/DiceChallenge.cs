using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame.Heroes;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Dialogs.Challenges
{
    /// <summary>
    /// A challenge thrown with dice. Each hero that meets the requirement throws one Hero die and
    /// mapDiceExtraRegular more, with the challenge's regularSides success faces and
    /// mapDiceExtraSideRegular more; mapDiceGloriousDice Glorious dice with gloriousSides; and
    /// mapDiceDoomDice Doom dice with doomSides. The sides come from the script's challenge table.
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
                Glorious,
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
        /// Success faces of each kind of die, before the hero's extra sides.
        /// </summary>
        public int regularSides;
        public int gloriousSides;
        public int doomSides;

        /// <summary>
        /// Called with a tag matcher for each hero; a null requirement lets every hero take part.
        /// </summary>
        public Func<Func<string, bool>, bool> requirementFunc;

        private List<Hero> heroes = new List<Hero>();
        public List<DiceResult> diceResults = new List<DiceResult>();

        /// <summary>
        /// The heroes that throw; setting them prepares their dice (forcing a disabled response
        /// sets every hero).
        /// </summary>
        public List<Hero> heroesContributing
        {
            get { return heroes; }
            set
            {
                heroes = value;
                diceResults = heroes.SelectMany(hero =>
                {
                    int Stat(string stat) => Mathf.RoundToInt(hero.stats.GetStatValue(stat));
                    return Enumerable.Repeat(DiceResult.DiceKind.Hero, 1 + Stat(Unit.MAP_DICE_EXTRA_REGULAR))
                        .Concat(Enumerable.Repeat(DiceResult.DiceKind.Glorious, Stat(Unit.MAP_DICE_GLORIOUS_DICE)))
                        .Concat(Enumerable.Repeat(DiceResult.DiceKind.Doom, Stat(Unit.MAP_DICE_DOOM_DICE)))
                        .Select(kind => new DiceResult
                        {
                            kind = kind,
                            successFaces = kind == DiceResult.DiceKind.Hero ? regularSides + Stat(Unit.MAP_DICE_EXTRA_SIDE_REGULAR)
                                : kind == DiceResult.DiceKind.Glorious ? gloriousSides : doomSides,
                        })
                        .ToList();
                }).ToList();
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
