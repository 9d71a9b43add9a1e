/*
 * Game event carrying whether an out-of-range indicator should show, its fade time, and whether it
 * hides itself.
 */
namespace Elrizo.Legends.Controller.Game
{
    public class OutOfRangeIndicator : GameEvent
    {
        public bool autoHide;
        public bool show;
        public float fadeTime;

        public OutOfRangeIndicator(bool show, float fadeTime, bool autoHide)
        {
            this.show = show;
            this.fadeTime = fadeTime;
            this.autoHide = autoHide;
        }

        /// <summary>
        /// This two-argument form leaves autoHide false.
        /// </summary>
        public OutOfRangeIndicator(bool show, float fadeTime)
        {
            this.show = show;
            this.fadeTime = fadeTime;
            this.autoHide = false;
        }
    }
}
