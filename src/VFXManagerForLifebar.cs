/*
 * Plays a heal or damage particle effect with a matching sound, and for damage also shakes the
 * given hero portrait.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class VFXManagerForLifebar : MonoBehaviour
{
    public GameObject gainLifeParticle;
    public GameObject loseLifeParticle;

    public enum MapPortraitParticleType
    {
        GAIN_LIFE,
        LOSE_LIFE,
    }

    public void ShowParticleOverPortrait(MapPortraitParticleType type, MapHeroBarPortraitComponent portrait)
    {
        switch (type)
        {
            case MapPortraitParticleType.GAIN_LIFE:
                // Turning the particle object off and then on restarts it, even if it is still
                // playing from an earlier call.
                gainLifeParticle.SetActive(false);
                gainLifeParticle.SetActive(true);
                MasterAudio.PlaySound("krl_sfx_combatGeneric_receiveHeal");
                break;
            case MapPortraitParticleType.LOSE_LIFE:
                loseLifeParticle.SetActive(false);
                loseLifeParticle.SetActive(true);
                MasterAudio.PlaySound("krl_sfx_combatGeneric_bleedEffect");
                // Only the damage case reads the portrait, so a null portrait is never
                // dereferenced for healing.
                portrait.ShakePortrait(portrait);
                break;
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
