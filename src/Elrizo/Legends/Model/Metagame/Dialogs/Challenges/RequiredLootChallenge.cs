namespace Elrizo.Legends.Model.Metagame.Dialogs.Challenges
{
    /// <summary>
    /// An option that needs at least an amount of guild loot.
    /// </summary>
    public class RequiredLootChallenge : Challenge
    {
        public int amount;
    }
}
