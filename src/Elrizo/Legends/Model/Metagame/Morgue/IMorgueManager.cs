using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Inventory;
using Elrizo.Legends.Model.Metagame.Map.Quests;

namespace Elrizo.Legends.Model.Metagame.Morgue
{
    /// <summary>
    /// Run statistics for the morgue (defeat) screen: timers for quests and fights, and the items
    /// used and bought.
    /// </summary>
    public interface IMorgueManager
    {
        List<MorgueManager.MorgueTime> Times { get; }

        void ReportStartedQuest(MapQuestStatus runtimeQuestStatus);

        void ReportEndedQuest(MapQuestStatus runtimeQuestStatus);

        void ReportStartedFight(MapQuestStatus runtimeQuestStatus);

        void ReportEndedFight(MapQuestStatus runtimeQuestStatus);

        void ReportItemUsed(ItemDefinition itemDefinition);

        void ReportItemBought(ItemDefinition itemDefinition);

        void SaveMorgueDump();
    }
}
