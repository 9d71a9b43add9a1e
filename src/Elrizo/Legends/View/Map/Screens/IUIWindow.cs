using UnityEngine;

namespace Elrizo.Legends.View.Map.Screens
{
    /// <summary>
    /// A screen or panel that UIManager opens, closes and switches in and out of input. The flags
    /// say whether the call should touch this window only or also the windows that change
    /// visibility with it.
    /// </summary>
    public interface IUIWindow
    {
        void OpenWindow(bool justOpenThisWindow = false);
        void CloseWindow(bool justCloseThisWindow = false);
        bool IsWindowOpen();
        bool IsInteractable { get; set; }
        /// <summary>
        /// The object selected for controller navigation when the window becomes interactable.
        /// </summary>
        GameObject FirstSelected { get; }
    }
}
