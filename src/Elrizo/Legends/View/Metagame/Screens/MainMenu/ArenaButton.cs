/*
 * A menu button whose alert never shows. Half a second after ShowUnlockParticles is called, it
 * activates its particle object and plays an unlock sound.
 */
using Elrizo.Legends.Utils;
using UnityEngine;
using DarkTonic.MasterAudio;
using Elrizo.Legends.View.Paralax;

namespace Elrizo.Legends.View.Metagame.Screens.MainMenu
{
    public class ArenaButton : ButtonAlert
    {
        private bool isUnseen = true;
        public AdventurePolaroid mountain;
        public GameObject unlockParticles;

        protected override bool NeedsAlert()
        {
            return false;
        }

        public void ShowUnlockParticles()
        {
            // Invoke finds the method by its name string, so renaming InternalShowUnlockParticles
            // breaks this call.
            Invoke("InternalShowUnlockParticles", 0.5f);
        }

        private void InternalShowUnlockParticles()
        {
            unlockParticles.SetActive(true);
            MasterAudio.PlaySound("krl_sfx_mapGeneric_skillUnlock_v2");
        }
    }
}
