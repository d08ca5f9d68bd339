// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioListener, AudioSettings, FFTWindow, Microphone):
// sources play their clips on the player's clock, and GetSpectrumData is a DFT (an FFT) of the samples that are playing.
namespace UnityEngine
{
    public enum FFTWindow
    {
        Rectangular,
        Hanning,
        Blackman,
    }

    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
    }

    public class AudioClip : Object
    {
        // Interleaved samples, as AudioClip.SetData takes them
        internal float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        // One channel of one sample frame: wrapped when looping, silence outside the clip
        internal float Read(long frame, int channel, bool loop)
        {
            if (loop)
            {
                frame = (frame % samples + samples) % samples;
            }
            return frame < 0 || frame >= samples ? 0f : data[frame * channels + Math.Min(channel, channels - 1)];
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        private double playedAt = double.NaN;

        public bool isPlaying => clip != null && !double.IsNaN(playedAt) && (loop || Time.time - playedAt < clip.length);

        public void Play() => playedAt = Time.time;

        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) =>
            AudioListener.Spectrum(samples, window, Latest(samples.Length * 2, channel));

        // The latest count output samples played (at the output rate, oldest first), silence where it was not playing
        internal float[] Latest(int count, int channel)
        {
            var result = new float[count];
            for (int i = 0; i < count && running && isPlaying; i++)
            {
                double t = Time.time - playedAt - (double)(count - i) / AudioSettings.outputSampleRate;
                result[i] = t >= 0 ? clip.Read((long)(t * clip.frequency), channel, loop) : 0f;
            }
            return result;
        }
    }

    public class AudioListener : Component
    {
        // The mix of every playing AudioSource: the latest samples.Length output samples of one channel
        public static void GetOutputData(float[] samples, int channel) => Mix(samples.Length, channel).CopyTo(samples, 0);

        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) =>
            Spectrum(samples, window, Mix(samples.Length * 2, channel));

        private static float[] Mix(int count, int channel)
        {
            var mix = new float[count];
            foreach (AudioSource source in PlayerLoop.All<AudioSource>().ToList())
            {
                float[] latest = source.Latest(count, channel);
                for (int i = 0; i < count; i++)
                {
                    mix[i] += latest[i];
                }
            }
            return mix;
        }

        // Amplitude spectrum of the latest 2N samples (N = result.Length): a sine of amplitude A centred on a bin reads A there
        internal static void Spectrum(float[] result, FFTWindow window, float[] signal)
        {
            int m = signal.Length;
            var re = new double[m];
            var im = new double[m];
            double windowSum = 0;
            for (int i = 0; i < m; i++)
            {
                double phase = 2 * Math.PI * i / (m - 1);
                double w = window == FFTWindow.Blackman ? 0.42 - 0.5 * Math.Cos(phase) + 0.08 * Math.Cos(2 * phase)
                    : window == FFTWindow.Hanning ? 0.5 - 0.5 * Math.Cos(phase) : 1.0;
                re[i] = signal[i] * w;
                windowSum += w;
            }
            Fft(re, im);
            for (int k = 0; k < result.Length; k++)
            {
                result[k] = (float)(2 * Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / windowSum);
            }
        }

        // In-place radix-2 DFT (Unity's spectrum sizes are powers of two)
        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }
                j ^= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                for (int start = 0; start < n; start += len)
                {
                    for (int k = 0; k < len / 2; k++)
                    {
                        double c = Math.Cos(-2 * Math.PI * k / len);
                        double s = Math.Sin(-2 * Math.PI * k / len);
                        int a = start + k;
                        int b = a + len / 2;
                        double tre = re[b] * c - im[b] * s;
                        double tim = re[b] * s + im[b] * c;
                        re[b] = re[a] - tre;
                        im[b] = im[a] - tim;
                        re[a] += tre;
                        im[a] += tim;
                    }
                }
            }
        }
    }

    // One stand-in device that hears the host's clip Microphone.input (looped); it hands over blocks of samples
    // as the player's clock runs, the first one as soon as recording starts
    public static class Microphone
    {
        private const int BlockSamples = 1024;

        public static AudioClip input;

        private static AudioClip recording;
        private static float startedAt;
        private static bool looping;
        private static long written;

        public static string[] devices => new[] { "Stand-in microphone" };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = AudioClip.Create(deviceName, lengthSec * frequency, 1, frequency, false);
            startedAt = Time.time;
            looping = loop;
            written = 0;
            Record();
            return recording;
        }

        public static void End(string deviceName) => recording = null;

        public static int GetPosition(string deviceName) => recording == null ? 0 : (int)(written % recording.samples);

        internal static void Record()
        {
            if (recording == null)
            {
                return;
            }
            long due = (long)((Time.time - startedAt) * recording.frequency) / BlockSamples * BlockSamples + BlockSamples;
            for (; written < (looping ? due : Math.Min(due, recording.samples)); written++)
            {
                recording.data[written % recording.samples] = input == null ? 0f : input.Read(written * input.frequency / recording.frequency, 0, true);
            }
        }
    }
}
