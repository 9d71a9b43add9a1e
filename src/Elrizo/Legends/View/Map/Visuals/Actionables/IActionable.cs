/*
 * An action with both an animated run and an instant run.
 */
namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public interface IActionable
    {
        void Execute();

        void ExecuteInstant();
    }
}
