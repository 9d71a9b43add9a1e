namespace Elrizo.Legends.Model.Metagame
{
    /// <summary>
    /// The cinematic manager as the metagame hands it out.
    /// </summary>
    public interface ICinematicManager
    {
    }
}
