/*
 * Plays a UIShiny effect with its loop flag set from looping, while Stop only clears that flag and
 * calls no stop on the effect.
 */
using Coffee.UIEffects;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.HeroRoom
{
    public class UIShinyController : MonoBehaviour
    {
        public UIShiny shiny;

        public bool looping;
        public void Play()
        {
            shiny.effectPlayer.loop = looping;
            shiny.Play();
        }

        public void Stop()
        {
            shiny.effectPlayer.loop = false;
        }
    }
}
