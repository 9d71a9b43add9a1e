namespace Elrizo.Legends.View.Map.Screens.Store
{
    /// <summary>
    /// What the buff store can do to a hero's attribute. The values index the store's action
    /// icons, so the two actions come before MaxedOut.
    /// </summary>
    public enum AttributeActionType
    {
        Repair,
        Upgrade,
        MaxedOut
    }
}
