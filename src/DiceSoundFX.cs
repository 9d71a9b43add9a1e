using DarkTonic.MasterAudio;
using UnityEngine;

public class DiceSoundFX : MonoBehaviour
{
    [SoundGroup]
    public string onCollideSound;
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Plays on every collision, so each bounce repeats the sound.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        MasterAudio.PlaySound(onCollideSound);
    }
    
}
