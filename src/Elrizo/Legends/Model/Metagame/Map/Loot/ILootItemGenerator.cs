    /*
     * Declares one step that processes a loot table result; each generator takes the
     * LootTableResult and returns nothing.
     */
    using Elrizo.Battlechest.Client;
    using Elrizo.Battlechest.Client.Utils;
    using Elrizo.Legends.Model.Metagame.Map.Quests;
    using Elrizo.Legends.View.Map;
    using Elrizo.Legends.View.Utils.Random;
    using Elrizo.Legends.View.Utils;

    namespace Elrizo.Legends.Model.Metagame.Map.Loot
    {
        public interface
        ILootItemGenerator
        {
            void Process(LootTable.LootTableResult loot);
        }
    }
