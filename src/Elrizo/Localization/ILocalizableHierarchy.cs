namespace Elrizo.Localization
{
    /// <summary>
    /// A component whose texts follow the current language. After a language switch the message
    /// RefreshLocalization is broadcast to every object in the scene.
    /// </summary>
    public interface ILocalizableHierarchy
    {
        void RefreshLocalization();
    }
}
