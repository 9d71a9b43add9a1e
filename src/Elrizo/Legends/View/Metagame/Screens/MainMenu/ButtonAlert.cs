/*
 * Base for menu buttons that check a subclass condition every frame and turn a shiny effect and an
 * exclamation icon on or off to match it.
 */
using Coffee.UIEffects;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Metagame.Screens.MainMenu
{
    public abstract class ButtonAlert : MonoBehaviour
    {
        [SerializeField]
        private UIShiny shiny;
        [SerializeField]
        private Image exclamationImage;

        protected abstract bool NeedsAlert();

        void Update()
        {
            CheckState();
        }

        private void CheckState()
        {
            if (NeedsAlert())
            {
                shiny.enabled = true;

                // The activeSelf check avoids calling SetActive again on every frame while the
                // alert stays on.
                if (!exclamationImage.gameObject.activeSelf)
                {
                    exclamationImage.gameObject.SetActive(true);
                }
            }
            else
            {
                shiny.enabled = false;
                exclamationImage.gameObject.SetActive(false);
            }
        }
    }
}
