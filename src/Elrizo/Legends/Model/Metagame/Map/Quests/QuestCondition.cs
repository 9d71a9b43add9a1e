/*
 * Wraps a boolean check behind Eval, and QuestConditionLambda evaluates its delegate again on
 * every call.
 */
using System;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Object = System.Object;

namespace Elrizo.Legends.Model.Metagame.Map.Quests
{
    public abstract class QuestCondition
    {
        public abstract bool Eval();
    }

    public class QuestConditionLambda : QuestCondition
    {
        public Func<bool> condition;

        public QuestConditionLambda(Func<bool> condition)
        {
            this.condition = condition;
        }
        
        public override bool Eval()
        {
            // Calls the delegate each time with no caching; a null condition throws
            // NullReferenceException.
            return condition();
        }
    }
}
