namespace Elrizo.Legends.Model.Metagame.Dialogs.Challenges
{
    /// <summary>
    /// An option that needs an item in the inventory.
    /// </summary>
    public class RequiredItemChallenge : Challenge
    {
        public string itemId;
    }
}
