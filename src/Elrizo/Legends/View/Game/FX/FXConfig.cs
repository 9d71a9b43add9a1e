namespace Elrizo.Legends.View.Game.FX
{
    /// <summary>
    /// Settings handed to an effect when it starts; the default one starts it as authored.
    /// </summary>
    public class FXConfig
    {
    }
}
