/*
 * A dialog button that shows localized text and an optional portrait; a click passes its index to
 * the callback the dialog view assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Game.Dialogs
{
    public class DialogViewResponseButton : UnityEngine.MonoBehaviour
    {
        public void SetText(string text)
        {
            LocalizationComponent
                .SetFinalText(this.description, text);
        }

        public void Click()
        {
            this.callback.Invoke(this.index);
        }

        public void SetPortrait(UnityEngine.Sprite sprite)
        {
            this.whoPortrait.sprite = sprite;
        }
        public UnityEngine.UI.Image whoPortrait;
        public UnityEngine.GameObject whoPortraitExo;
        
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI description;
        /// <summary>
        /// Set by the view on each new button: the response's position in the list, or -1 for a
        /// continue button.
        /// </summary>
        [System.NonSerialized]
        public int index;
        public System.Action<int> callback;
    }
}
