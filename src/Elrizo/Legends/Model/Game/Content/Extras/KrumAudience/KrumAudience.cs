/*
 * Animates crowd figures in the scene with looping DOTween scale pulses and plays a repeating
 * cheer sound, each tuned by an inspector entry chosen by id. Start must run first. It collects
 * every KrumAudienceComponent sorted by descending x and stores each one's starting scale at the
 * same index, which PlayAudience uses to return each figure to its own size. Values come from
 * MinMaxCurves through GetCurveValue, so two-constant entries give each figure and each call its
 * own random delay and amplitude.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Content.Extras.KrumAudience
{
    /// <summary>
    /// Empty marker; objects carrying it are the ones Start gathers as crowd members.
    /// </summary>
    public class KrumAudienceComponent : MonoBehaviour
    {
    }
    
    public class KrumAudienceController : MonoBehaviour
    {
        public float transitionDuration = 0.2f;
        
        [System.Serializable]
        public class QuickEditItem
        {
            public string id;
            public ParticleSystem.MinMaxCurve delay;            
            public ParticleSystem.MinMaxCurve scaleX;
            public ParticleSystem.MinMaxCurve scaleY;            
            public ParticleSystem.MinMaxCurve duration;
        }

        public List<QuickEditItem> quickEditItems;
        private List<KrumAudienceComponent> krumAudience;
        private List<Vector3> krumAudienceDefaultScale;
        public List<SoundConfig> soundConfigs;
        private PlaySoundResult soundPlaying;

        public void Start()
        {
            krumAudience = FindObjectsOfType<KrumAudienceComponent>().OrderByDescending(component => component.transform.position.x).ToList();
            krumAudienceDefaultScale = krumAudience.Select(component => component.transform.localScale).ToList();
        }

        private void PlaySound(string configId = "default")
        {
            // First throws if no entry has the requested id.
            SoundConfig config = soundConfigs.First(item => item.id == configId);
            float delay = GetCurveValue(config.delay);
            // The same sampled value is both the first delay and the repeat interval, so 2 plays a
            // cheer after 2 seconds and then every 2 seconds until StopSound.
            InvokeRepeating("PlaySoundAudienceSound", delay, delay);
        }
        
        private void PlaySoundAudienceSound()
        {
            soundPlaying = MasterAudio.PlaySound("krl_sfx_combatKrum_crowdCheer");
        }

        private void StopSound()
        {
            // CancelInvoke with no arguments stops every pending invoke on this behaviour, and
            // only the most recently started cheer is faded, because soundPlaying holds just that
            // one.
            CancelInvoke();
            if (soundPlaying != null)
            {
                soundPlaying.ActingVariation.FadeToVolume(0, 1);
            }
        }

        private void PlayAudience(string configId = "default")
        {
            QuickEditItem editItem = quickEditItems.First(item => item.id == configId);
            for (int i = 0; i < krumAudience.Count; i++)
            {
                KrumAudienceComponent krumSpectator = krumAudience[i];
                // Kills any running tween on the figure so a new preset replaces the old loop
                // instead of stacking on it.
                krumSpectator.transform.DOKill();
                float delay = GetCurveValue(editItem.delay);
                float scaleX =  GetCurveValue(editItem.scaleX);
                float scaleY =  GetCurveValue(editItem.scaleY);
                float duration =  GetCurveValue(editItem.duration);                
                Vector3 nativeScale = krumAudienceDefaultScale[i];
                
                // The figure first eases back to its stored scale over transitionDuration, then
                // yoyos forever (-1 loops) toward the scaled size, with z fixed at 1; native
                // (2,2,1) with scaleX 1.1 and scaleY 0.9 pulses to (2.2,1.8,1).
                krumSpectator.transform.DOScale(krumAudienceDefaultScale[i], transitionDuration).OnComplete(() => krumSpectator.transform.DOScale(new Vector3(nativeScale.x * scaleX, nativeScale.y * scaleY, 1), duration).SetLoops(-1, LoopType.Yoyo).SetDelay(delay));
            }
        }

        /// <summary>
        /// Samples a curve once. Constants are returned as they are, both curve modes are read at
        /// time 0 only, two constants give a random value between min and max, and any other mode
        /// yields 0.
        /// </summary>
        private float GetCurveValue(ParticleSystem.MinMaxCurve curve)
        {
            switch (curve.mode)
            {
                case ParticleSystemCurveMode.Constant:
                    return curve.constant;
                 case ParticleSystemCurveMode.Curve:
                    return curve.Evaluate(0);
                case  ParticleSystemCurveMode.TwoCurves:
                    return curve.Evaluate(0);
                case  ParticleSystemCurveMode.TwoConstants:
                    return Random.Range(curve.constantMin, curve.constantMax);
            }
            return 0;
        }
        
        [System.Serializable]
        public class SoundConfig
        {
            public string id;
            public ParticleSystem.MinMaxCurve delay;
        }
    }
}
