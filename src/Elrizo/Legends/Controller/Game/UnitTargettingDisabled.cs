/*
 * Game event with no data, signalling that unit targeting was disabled.
 */
namespace Elrizo.Legends.Controller.Game
{
    public class UnitTargettingDisabled : GameEvent
    {
    }
}
