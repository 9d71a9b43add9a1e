using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Turns the bytes of a .wav file (RIFF/WAVE, PCM 8, 16, 24 or 32 bit, or 32-bit float) into an
/// AudioClip, so mods can bring their own sounds. Samples become floats in [-1, 1], interleaved
/// by channel as the file has them.
/// </summary>
public static class OpenWavParser
{
    private const int FORMAT_PCM = 1;
    private const int FORMAT_FLOAT = 3;
    private const int FORMAT_EXTENSIBLE = 0xFFFE;

    /// <summary>
    /// Throws an ArgumentException when the bytes are not a wav file this parser reads.
    /// </summary>
    public static AudioClip ByteArrayToAudioClip(byte[] wavFile, string name = "", bool stream = false)
    {
        if (wavFile == null || wavFile.Length < 12 || ChunkId(wavFile, 0) != "RIFF" || ChunkId(wavFile, 8) != "WAVE")
        {
            throw new ArgumentException("Not a RIFF/WAVE file");
        }

        int format = 0, channels = 0, sampleRate = 0, bitsPerSample = 0;
        int dataStart = -1, dataSize = 0;
        int position = 12;
        while (position + 8 <= wavFile.Length)
        {
            string id = ChunkId(wavFile, position);
            int size = BitConverter.ToInt32(wavFile, position + 4);
            int body = position + 8;
            if (size < 0 || body + size > wavFile.Length)
            {
                // A data chunk cut short (a file still being written) is read as far as it goes.
                size = wavFile.Length - body;
            }
            if (id == "fmt " && size >= 16)
            {
                format = BitConverter.ToUInt16(wavFile, body);
                channels = BitConverter.ToUInt16(wavFile, body + 2);
                sampleRate = BitConverter.ToInt32(wavFile, body + 4);
                bitsPerSample = BitConverter.ToUInt16(wavFile, body + 14);
                if (format == FORMAT_EXTENSIBLE && size >= 26)
                {
                    format = BitConverter.ToUInt16(wavFile, body + 24);
                }
            }
            else if (id == "data")
            {
                dataStart = body;
                dataSize = size;
            }
            // Chunks are padded to an even size.
            position = body + size + (size & 1);
        }

        if (channels <= 0 || sampleRate <= 0 || dataStart < 0)
        {
            throw new ArgumentException("The wav file has no format or no data chunk");
        }
        if (!(format == FORMAT_PCM && (bitsPerSample == 8 || bitsPerSample == 16 || bitsPerSample == 24 || bitsPerSample == 32))
            && !(format == FORMAT_FLOAT && bitsPerSample == 32))
        {
            throw new ArgumentException("Unsupported wav format " + format + " with " + bitsPerSample + " bits");
        }

        int bytesPerSample = bitsPerSample / 8;
        int frames = dataSize / (bytesPerSample * channels);
        var samples = new float[frames * channels];
        for (int i = 0; i < samples.Length; i++)
        {
            int at = dataStart + i * bytesPerSample;
            switch (bitsPerSample)
            {
                case 8:
                    samples[i] = (wavFile[at] - 128) / 128f;
                    break;
                case 16:
                    samples[i] = BitConverter.ToInt16(wavFile, at) / 32768f;
                    break;
                case 24:
                    samples[i] = ((wavFile[at] << 8 | wavFile[at + 1] << 16 | wavFile[at + 2] << 24) >> 8) / 8388608f;
                    break;
                default:
                    samples[i] = format == FORMAT_FLOAT
                        ? BitConverter.ToSingle(wavFile, at)
                        : BitConverter.ToInt32(wavFile, at) / 2147483648f;
                    break;
            }
        }

        AudioClip clip = AudioClip.Create(name, frames, channels, sampleRate, stream);
        clip.SetData(samples, 0);
        return clip;
    }

    private static string ChunkId(byte[] bytes, int offset)
    {
        return Encoding.ASCII.GetString(bytes, offset, 4);
    }
}
