// Stand-in for Dark Tonic's Master Audio: sounds, buses and playlists are recorded and their volumes kept; nothing is heard.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        // How long a played sound counts as playing, in seconds of game time: the stand-in has no clips to measure.
        public static float DefaultClipLength = 1f;

        // Every sound group asked to play, in order.
        public static readonly List<string> PlayedSounds = new List<string>();
        // Every playlist started, in order.
        public static readonly List<string> StartedPlaylists = new List<string>();

        public static string CurrentPlaylist { get; private set; }
        public static bool IsPlaylistPlaying { get; private set; }
        public static int PlaylistClipIndex { get; private set; }
        public static float PlaylistVolume { get; private set; } = 1f;
        public static bool PlaylistsMuted { get; private set; }
        public static float PlaylistMasterVolume { get; set; } = 1f;

        static readonly List<SoundGroupVariation> playing = new List<SoundGroupVariation>();
        static readonly Dictionary<string, GroupBus> buses = new Dictionary<string, GroupBus>();
        static MasterAudio instance;
        static Tween playlistFade;

        public bool mixerMuted;
        public List<Playlist> musicPlaylists = new List<Playlist>();

        public static MasterAudio Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<MasterAudio>();
                if (instance == null) instance = new GameObject("MasterAudio").AddComponent<MasterAudio>();
                return instance;
            }
        }

        /// <summary>
        /// Any non-empty name counts as played here, even one that no sound group has, while Master
        /// Audio can play only sound groups set up in the scene.
        /// </summary>
        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            if (string.IsNullOrEmpty(sType)) return null;
            PlayedSounds.Add(sType);
            var variation = new SoundGroupVariation(sType, volumePercentage, Time.time + delaySoundTime);
            playing.Add(variation);
            return new PlaySoundResult { SoundPlayed = true, ActingVariation = variation };
        }

        public static bool IsSoundGroupPlaying(string sType)
        {
            return playing.Exists(v => v.SoundGroupName == sType && v.IsPlaying);
        }

        public static void StopAllOfSound(string sType)
        {
            foreach (var v in Group(sType)) v.Stop();
        }

        public static void FadeOutAllOfSound(string sType, float fadeTime)
        {
            foreach (var v in Group(sType)) v.FadeToVolume(0f, fadeTime, true);
        }

        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime)
        {
            foreach (var v in Group(sType)) v.FadeToVolume(newVolume, fadeTime);
        }

        static List<SoundGroupVariation> Group(string sType)
        {
            playing.RemoveAll(v => !v.IsPlaying && v.startTime <= Time.time);
            return playing.FindAll(v => v.SoundGroupName == sType);
        }

        // Buses

        public static GroupBus GrabBusByName(string busName)
        {
            // Buses exist here only after a volume, fade, mute or pause call has made them, so
            // this gives null for any bus not yet touched, while Master Audio finds the buses set
            // up on its object from the start.
            return busName != null && buses.TryGetValue(busName, out var bus) ? bus : null;
        }

        static GroupBus Bus(string busName)
        {
            if (!buses.TryGetValue(busName, out var bus)) buses[busName] = bus = new GroupBus { busName = busName };
            return bus;
        }

        public static void SetBusVolumeByName(string busName, float newVolume)
        {
            var bus = Bus(busName);
            DOTween.Kill(bus);
            bus.volume = newVolume;
        }

        public static void FadeBusToVolume(string busName, float newVolume, float fadeTime)
        {
            var bus = Bus(busName);
            DOTween.Kill(bus);
            if (fadeTime <= 0f) { bus.volume = newVolume; return; }
            var fade = DOTween.To(() => bus.volume, x => bus.volume = x, newVolume, fadeTime).SetEase(Ease.Linear);
            fade.target = bus;
        }

        public static void MuteBus(string busName) { Bus(busName).isMuted = true; }

        public static void UnmuteBus(string busName, bool stopPlaylistIfMatches = false) { Bus(busName).isMuted = false; }

        public static void PauseBus(string busName) { Bus(busName).isPaused = true; }

        public static void UnpauseBus(string busName) { Bus(busName).isPaused = false; }

        // Playlists

        public static void StartPlaylist(string playlistName)
        {
            StartedPlaylists.Add(playlistName);
            CurrentPlaylist = playlistName;
            IsPlaylistPlaying = true;
            PlaylistClipIndex = 0;
        }

        public static void StopPlaylist()
        {
            IsPlaylistPlaying = false;
        }

        public static void TriggerNextPlaylistClip()
        {
            if (IsPlaylistPlaying) PlaylistClipIndex++;
        }

        public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
        {
            playlistFade?.Kill();
            playlistFade = null;
            if (fadeTime <= 0f) { PlaylistVolume = targetVolume; return; }
            playlistFade = DOTween.To(() => PlaylistVolume, x => PlaylistVolume = x, targetVolume, fadeTime).SetEase(Ease.Linear);
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime = 0f)
        {
            FadePlaylistToVolume(targetVolume, fadeTime);
        }

        public static void MuteAllPlaylists() { PlaylistsMuted = true; }

        public static void UnmuteAllPlaylists() { PlaylistsMuted = false; }

        public class Playlist
        {
            public string playlistName;
        }
    }

    public class PlaySoundResult
    {
        public bool SoundPlayed;
        public SoundGroupVariation ActingVariation;
    }

    public class SoundGroupVariation
    {
        public readonly string SoundGroupName;
        public float volume;
        public bool useFades;
        public float fadeOutTime;
        internal readonly float startTime;
        bool stopped;

        internal SoundGroupVariation(string soundGroupName, float volume, float startTime)
        {
            SoundGroupName = soundGroupName;
            this.volume = volume;
            this.startTime = startTime;
        }

        public bool IsPlaying => !stopped && Time.time >= startTime && Time.time < startTime + MasterAudio.DefaultClipLength;

        public void Stop()
        {
            DOTween.Kill(this);
            stopped = true;
        }

        public void FadeOutNow()
        {
            FadeToVolume(0f, fadeOutTime, true);
        }

        public void FadeToVolume(float newVolume, float fadeTime)
        {
            FadeToVolume(newVolume, fadeTime, false);
        }

        internal void FadeToVolume(float newVolume, float fadeTime, bool stopAfter)
        {
            DOTween.Kill(this);
            var fade = DOTween.To(() => volume, x => volume = x, newVolume, fadeTime).SetEase(Ease.Linear);
            fade.target = this;
            if (stopAfter) fade.OnComplete(() => stopped = true);
        }
    }

    public class GroupBus
    {
        public string busName;
        public float volume = 1f;
        public bool isMuted;
        public bool isPaused;
    }

    // Plays sounds on a game object's UI events; the game reads the pointer-down sound.
    public class EventSounds : MonoBehaviour
    {
        public AudioEventGroup unityPointerDownSound;
    }

    [Serializable]
    public class AudioEventGroup
    {
        public List<AudioEvent> SoundEvents = new List<AudioEvent>();
    }

    [Serializable]
    public class AudioEvent
    {
        public string soundType;
    }

    // Marks a string field as naming a sound group.
    [AttributeUsage(AttributeTargets.Field)]
    public class SoundGroupAttribute : PropertyAttribute { }
}
