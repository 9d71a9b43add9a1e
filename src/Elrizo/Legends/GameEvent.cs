namespace Elrizo.Legends
{
    /// <summary>
    /// Base of everything sent through Events; a listener is registered for one event class.
    /// </summary>
    public class GameEvent
    {
    }
}
