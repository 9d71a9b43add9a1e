using UnityEngine;

namespace Elrizo.Legends.View.Game.Adventure
{
    /// <summary>
    /// Componente para todos los elementos que soportan Click desde la escena.
    /// La acción a ejecutar al hacer click se asigna con SetClickHandler.
    /// </summary>
    public class ClickInteractiveComponent : MonoBehaviour
    {
        /// <summary>
        /// A single handler; setting a new one replaces the old.
        /// </summary>
        private System.Action clickHandler;

        public void SetClickHandler(System.Action action)
        {
            this.clickHandler = action;
        }

        public void Click()
        {
            // Without a handler a click does nothing.
            clickHandler?.Invoke();
        }
    }
}
