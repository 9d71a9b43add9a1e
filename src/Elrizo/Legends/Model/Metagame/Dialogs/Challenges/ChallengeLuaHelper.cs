/*
 * Reads a challenge's type from a script table and builds that challenge; "random" is the only
 * type handled, and any other type, including a missing one, throws.
 */
using System;
using MoonSharp.Interpreter;

namespace Elrizo.Legends.Model.Metagame.Dialogs.Challenges
{
    /// <summary>
    /// Builds challenges from script tables. A table { type = "random", results = { success = 3,
    /// failure = 1 } } gives a RandomChallenge with those weights, already rolled.
    /// </summary>
    public class ChallengeLuaHelper
    {
        public Challenge ParseChallenge(Table table)
        {
            var type = table.Get("type").CastToString();
            switch (type)
            {
                case "random":
                {
                    var challenge = new RandomChallenge();
                    var results = table.Get("results").Table;
                    if (results == null)
                    {
                        throw new Exception("Random challenge without results");
                    }
                    foreach (var pair in results.Pairs)
                    {
                        // A value that does not cast to a number becomes weight 0, so that result
                        // can still be listed but is never picked unless all weights are 0.
                        challenge.weights[pair.Key.CastToString()] = (float) pair.Value.CastToNumber().GetValueOrDefault();
                    }
                    // Rolled here so the returned challenge already has its Result set.
                    challenge.Roll();
                    return challenge;
                }
            }
            throw new Exception("Unknown challenge type: " + type);
        }
    }
}
