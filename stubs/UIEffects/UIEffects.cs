// Stand-in for Coffee's UIEffects: the shiny sweep keeps its animation position over time and the effect keeps its strength; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIEffects
{
    // Runs an effect's 0..1 position over `duration` seconds, once or looping.
    public class EffectPlayer
    {
        public bool play;
        public bool loop;
        public float duration = 1f;
        public float time;

        public void Update(float deltaTime)
        {
            if (!play) return;
            time += deltaTime;
            if (time < duration) return;
            if (loop) time %= duration;
            else { time = duration; play = false; }
        }

    }

    public class UIShiny : BaseMeshEffect
    {
        public EffectPlayer effectPlayer = new EffectPlayer();

        public void Play(bool reset = true)
        {
            if (reset) effectPlayer.time = 0f;
            effectPlayer.play = true;
        }

        public void Stop(bool reset = true)
        {
            if (reset) effectPlayer.time = 0f;
            effectPlayer.play = false;
        }

        void Update()
        {
            effectPlayer.Update(Time.unscaledDeltaTime);
        }

        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class UIEffect : BaseMeshEffect
    {
        public float effectFactor = 1f;

        public override void ModifyMesh(VertexHelper vh) { }
    }
}
