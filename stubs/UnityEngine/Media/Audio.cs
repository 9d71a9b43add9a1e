// Stand-in for the engine's audio and video: sources, clips and the video player hold their settings and play nothing.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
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
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    // Plays by keeping a position that the frame loop's time does not move; isPlaying stays until Stop, or the clip's length has passed.
    public sealed class AudioSource : Behaviour
    {
        float m_Started = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => m_Started >= 0f && (loop || clip == null || clip.length <= 0f || Time.time - m_Started < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        public void Play() { m_Started = Time.time; }
        public void PlayDelayed(float delay) { m_Started = Time.time + delay; }
        public void Stop() { m_Started = -1f; }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public string originalPath { get; set; }
    }

    // No video is decoded: a played video ends at once, on the next frame, raising loopPointReached.
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        bool m_Playing;
        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public double length => clip?.length ?? 0;
        public event EventHandler prepareCompleted, started, loopPointReached;

        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
        public void Play()
        {
            if (!isPrepared) Prepare();
            m_Playing = true;
            started?.Invoke(this);
            Engine.AtNextFrame(() => { if (m_Playing && !m_Destroyed) { time = length; if (!isLooping) m_Playing = false; loopPointReached?.Invoke(this); } });
        }
        public void Stop() { m_Playing = false; time = 0; isPrepared = false; }
    }
}
