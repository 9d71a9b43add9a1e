// Stand-in for the engine's audio and video: sources, listener, clips, mixer groups and the video player hold their settings and play nothing.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        float[] m_Data = Array.Empty<float>();
        // Samples interleaved by channel, written from offsetSamples on.
        public bool SetData(float[] data, int offsetSamples)
        {
            int total = samples * channels;
            if (m_Data.Length != total) Array.Resize(ref m_Data, total);
            int start = offsetSamples * channels, n = Math.Min(data.Length, total - start);
            if (n <= 0) return false;
            Array.Copy(data, 0, m_Data, start, n);
            return true;
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels, n = Math.Min(data.Length, m_Data.Length - start);
            if (n <= 0) return false;
            Array.Copy(m_Data, start, data, 0, n);
            return true;
        }
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    // Plays by keeping a position that the frame loop's time does not move; isPlaying stays until Stop, or the clip's length has passed.
    public sealed class AudioSource : Behaviour
    {
        float m_Started = -1f;
        bool m_Paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float time { get => m_Started < 0f ? 0f : Time.time - m_Started; set => m_Started = Time.time - value; }
        public int timeSamples { get => clip == null ? 0 : (int)(time * clip.frequency); set { if (clip != null) time = (float)value / clip.frequency; } }
        public bool isPlaying => m_Started >= 0f && !m_Paused && (loop || clip == null || clip.length <= 0f || Time.time - m_Started < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        public void Play() { m_Started = Time.time; m_Paused = false; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { m_Started = Time.time + delay; m_Paused = false; }
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Started = -1f; m_Paused = false; }
        public void Pause() => m_Paused = true;
        public void UnPause() => m_Paused = false;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
        public static double dspTime => Time.realtimeSinceStartupAsDouble;
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoSource { VideoClip, Url }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30;
        public uint width { get; set; }
        public uint height { get; set; }
        public string originalPath { get; set; }
    }

    // No video is decoded: a played video ends at once, on the next frame, raising loopPointReached.
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        bool m_Playing, m_Paused;
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoSource source { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public long frame { get; set; }
        public ulong frameCount => clip?.frameCount ?? 0;
        public double length => clip?.length ?? 0;
        public Texture texture => targetTexture;
        public event EventHandler prepareCompleted, started, loopPointReached;
        public event ErrorEventHandler errorReceived;

        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
        public void Play()
        {
            if (!isPrepared) Prepare();
            m_Playing = true; m_Paused = false;
            started?.Invoke(this);
            Engine.AtNextFrame(() => { if (m_Playing && !m_Destroyed) { time = length; if (!isLooping) m_Playing = false; loopPointReached?.Invoke(this); } });
        }
        public void Pause() => m_Paused = true;
        public void Stop() { m_Playing = false; m_Paused = false; time = 0; isPrepared = false; }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
    }
}
