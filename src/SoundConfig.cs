/*
 * Maps sound names to MasterAudio clip names for one asset and plays a clip by its sound name.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using Elrizo.Legends.Utils;

[Serializable]
public class SoundConfig {

    public string assetId;

    public Dictionary<string, string> soundClips;

    public SoundConfig Clone()
    {
        // The new dictionary is separate, so editing the clone's map leaves the original's map
        // unchanged.
        return new SoundConfig
        {
            assetId = this.assetId,
            soundClips = new Dictionary<string, string>(this.soundClips)
        };
    }

    public PlaySoundResult PlaySound(string name, string defaultSound = null)
    {
        var clipName = soundClips.GetValueOrDefault(name, defaultSound);
        // An unknown name falls back to defaultSound. A null, empty or whitespace clip name
        // returns null without playing anything.
        if (clipName == null)
        {
            return null;
        }

        if (string.IsNullOrWhiteSpace(clipName))
        {
            return null;
        }

        return MasterAudio.PlaySound(clipName);
    }

}
