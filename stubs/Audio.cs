// Stand-in for the Unity engine's audio: a microphone that hears a WAV file (16-bit PCM) played
// once from the start of the run at the file's own rate, then silence; with no file, no device. Recordings loop.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioSource : Component
    {
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Fixed here; Unity reports the rate of the actual output device.
        /// </summary>
        public static int outputSampleRate => 48000;
    }

    public class AudioClip
    {
        internal int samples, frequency;
        internal double start;

        internal long Written => (long)((Engine.time - start) * frequency);

        // Each position holds what the device heard when the write head last passed it.
        public bool GetData(float[] data, int offsetSamples)
        {
            long written = Written;
            for (int i = 0; i < data.Length; i++)
            {
                long n = written / samples * samples + (offsetSamples + i) % samples;
                n -= n >= written ? samples : 0;
                data[i] = n < 0 ? 0 : Microphone.Heard(start + (double)n / frequency);
            }
            return true;
        }
    }

    public static class Microphone
    {
        static float[] heard;
        static int rate;
        static AudioClip recording;

        public static string[] devices => heard == null ? new string[0] : new[] { "WAV" };

        internal static void Open(string wav)
        {
            heard = null;
            var bytes = wav == null ? new byte[0] : File.ReadAllBytes(wav);
            int channels = 1;
            for (int p = 12; p + 8 <= bytes.Length; p += 8 + BitConverter.ToInt32(bytes, p + 4) + (bytes[p + 4] & 1))
            {
                string id = Encoding.ASCII.GetString(bytes, p, 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(bytes, p + 10);
                    rate = BitConverter.ToInt32(bytes, p + 12);
                }
                if (id == "data")
                {
                    heard = new float[BitConverter.ToInt32(bytes, p + 4) / 2 / channels];
                    for (int i = 0; i < heard.Length; i++)
                    {
                        heard[i] = BitConverter.ToInt16(bytes, p + 8 + i * 2 * channels) / 32768f;
                    }
                }
            }
        }

        internal static float Heard(double time)
        {
            long i = (long)(time * rate);
            return i < heard.Length ? heard[i] : 0;
        }

        /// <summary>
        /// The device name and loop are ignored here; in Unity a recording started without loop
        /// stops at its end.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = new AudioClip { samples = lengthSec * frequency, frequency = frequency, start = Engine.time };
            return recording;
        }

        public static int GetPosition(string deviceName)
        {
            return (int)(recording.Written % recording.samples);
        }
    }
}
