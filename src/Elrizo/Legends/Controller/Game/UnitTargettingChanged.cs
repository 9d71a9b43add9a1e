/*
 * Game event with no data, signalling that unit targeting changed.
 */
namespace Elrizo.Legends.Controller.Game
{
    public class UnitTargettingChanged : GameEvent
    {
    }
}
