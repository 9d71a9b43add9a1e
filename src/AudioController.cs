/*
 * A singleton applies the player's audio settings to Master Audio and loads sound groups on
 * demand. Start reads on/off and volume settings from SROptions. Music goes through playlist mute
 * and volume. Effects go through four named buses, SkillsSoundsFX, UISoundsFX, UIComicFX and
 * CharactersVA, which each effects method handles together. FadeOutSounds stores the bus volumes
 * before fading to zero, and FadeInSounds fades back to those stored values, so the two are meant
 * to be called in that order.
 */
using System.Collections.Generic;
using Elrizo.AssetBundles;
using Elrizo.Legends.Utils;
using UnityEngine;
using DarkTonic.MasterAudio;
using Elrizo.Legends;

public class AudioController : MonoSingleton<AudioController>
{
    /// <summary>
    /// Maps an id to a sound name; SetSoundId takes the name first but stores it under the id.
    /// </summary>
    private IDictionary<string, string> soundsIds = new Dictionary<string, string>();
    private IDictionary<string, float> busesVolume = new Dictionary<string, float>();
    private IDictionary<string, GameObject> loadedSoundGroups = new Dictionary<string, GameObject>();
    private MasterAudio masterAudio;

    private void Start()
    {
        // MuteAll depends on this lookup, so calling it before Start dereferences null.
        this.masterAudio = FindObjectOfType<MasterAudio>();
        var isSoundFxOn = SROptions.Current.DefaultContainer.IsSoundFXOn;
        var isMusicOn = SROptions.Current.DefaultContainer.IsMusicOn;
        var soundFxVolume = SROptions.Current.DefaultContainer.SoundFXVolume;
        var musicVolume = SROptions.Current.DefaultContainer.MusicVolume;
        this.SetMusicStatus(isMusicOn);
        this.SetSoundFXStatus(isSoundFxOn);
        this.SetMusicVolume(musicVolume);
        this.SetSoundFXVolume(soundFxVolume);
    }

    public void SetDetailPanel(bool detail)
    {
    }

    public void SetMusicStatus(bool isOn)
    {
        if (isOn)
        {
            MasterAudio.UnmuteAllPlaylists();
        }
        else
        {
            MasterAudio.MuteAllPlaylists();
        }
    }

    public void SetMusicVolume(float volume)
    {
        MasterAudio.PlaylistMasterVolume = volume;
    }

    public void SetSoundFXStatus(bool isOn)
    {
        if (isOn)
        {
            MasterAudio.UnmuteBus("SkillsSoundsFX");
            MasterAudio.UnmuteBus("UISoundsFX");
            MasterAudio.UnmuteBus("UIComicFX");
            MasterAudio.UnmuteBus("CharactersVA");
        }
        else
        {
            MasterAudio.MuteBus("SkillsSoundsFX");
            MasterAudio.MuteBus("UISoundsFX");
            MasterAudio.MuteBus("UIComicFX");
            MasterAudio.MuteBus("CharactersVA");
        }
    }

    public void SetSoundFXVolume(float volume)
    {
        MasterAudio.SetBusVolumeByName("SkillsSoundsFX", volume);
        MasterAudio.SetBusVolumeByName("UISoundsFX", volume);
        MasterAudio.SetBusVolumeByName("UIComicFX", volume);
        MasterAudio.SetBusVolumeByName("CharactersVA", volume);
    }

    public void MuteAll(bool mute)
    {
        // Mutes the whole mixer through the instance flag, independently of the per-bus and
        // playlist mutes.
        masterAudio.mixerMuted = mute;
    }

    public void LoadDynamicGroupAsset(string assetId)
    {
        // Accepts several ids separated by '|': "A| B||C" loads A, B and C, trimming spaces and
        // skipping blank pieces.
        var stringSplit = assetId.Split('|');
        for (var i = 0; i < stringSplit.Length; i++)
        {
            if (!string.IsNullOrWhiteSpace(stringSplit[i]))
            {
                var soundAssetID = stringSplit[i].Trim();
                // Each id is instantiated at most once; the dictionary keeps the prefab, not the
                // created instance.
                if (!loadedSoundGroups.ContainsKey(soundAssetID))
                {
                    var groupPrefab = AssetBundleManager.LoadAsset<GameObject>(AssetBundleIds.SOUNDS, soundAssetID);
                    Instantiate(groupPrefab);
                    loadedSoundGroups[soundAssetID] = groupPrefab;
                }
            }
        }
    }

    public void SetSoundId(string soundName, string id)
    {
        // Dictionary.Add throws on an id already present, so ClearSoundId must come first when
        // reusing an id.
        soundsIds.Add(id, soundName);
    }

    public string GetSoundName(string id)
    {
        // The indexer throws KeyNotFoundException for an unknown id.
        return soundsIds[id];
    }

    public void ClearSoundId(string id)
    {
        soundsIds.Remove(id);
    }

    public void FadeOutSounds(float time)
    {
        // A bus that cannot be found is recorded as volume 1. A second call before FadeInSounds
        // overwrites these with the current, possibly faded, volumes.
        busesVolume["SkillsSoundsFX"] = MasterAudio.GrabBusByName("SkillsSoundsFX")?.volume ?? 1f;
        busesVolume["UISoundsFX"] = MasterAudio.GrabBusByName("UISoundsFX")?.volume ?? 1f;
        busesVolume["UIComicFX"] = MasterAudio.GrabBusByName("UIComicFX")?.volume ?? 1f;
        busesVolume["CharactersVA"] = MasterAudio.GrabBusByName("CharactersVA")?.volume ?? 1f;

        MasterAudio.FadeBusToVolume("SkillsSoundsFX", 0f, time);
        MasterAudio.FadeBusToVolume("UISoundsFX", 0f, time);
        MasterAudio.FadeBusToVolume("UIComicFX", 0f, time);
        MasterAudio.FadeBusToVolume("CharactersVA", 0f, time);
    }

    public void FadeInSounds(float time)
    {
        // Without an earlier FadeOutSounds, each bus fades to the default volume 1.
        MasterAudio.FadeBusToVolume("SkillsSoundsFX", busesVolume.GetValueOrDefault("SkillsSoundsFX", 1f), time);
        MasterAudio.FadeBusToVolume("UISoundsFX", busesVolume.GetValueOrDefault("UISoundsFX", 1f), time);
        MasterAudio.FadeBusToVolume("UIComicFX", busesVolume.GetValueOrDefault("UIComicFX", 1f), time);
        MasterAudio.FadeBusToVolume("CharactersVA", busesVolume.GetValueOrDefault("CharactersVA", 1f), time);
    }
}
