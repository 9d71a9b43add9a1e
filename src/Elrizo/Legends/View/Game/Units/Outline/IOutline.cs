using UnityEngine;

namespace Elrizo.Legends.View.Game.Units.Outline
{
    /// <summary>
    /// A coloured outline around a unit's graphic, built once and then shown, hidden or deleted.
    /// </summary>
    public interface IOutline
    {
        void Initialize(GameObject graphic);
        void Show(Color color);
        void Hide();
        void Delete();
    }
}
