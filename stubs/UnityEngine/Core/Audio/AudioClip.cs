// Stand-in for UnityEngine.AudioClip (Unity engine): holds its samples; nothing plays them.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float[] m_Data = new float[0];
        private AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(m_Data, Math.Min(offsetSamples * channels, m_Data.Length), data, 0, Math.Min(data.Length, Math.Max(0, m_Data.Length - offsetSamples * channels)));
            return true;
        }

    }
}
