using UnityEngine;

namespace Assets.Scripts.ReactiveEffects.Base
{
    // How LoopbackAudio hands the spectrum to the effects
    public enum AudioVisualizationStrategy
    {
        // Amplitudes as measured
        Raw,

        // Amplitudes times postScale, clamped to 0..1
        PostScaled,
    }

    // The audio the system is playing, captured as it goes out (the engine's own mix, from AudioListener):
    // its spectrum and its overall energy, worked out once a frame
    public class LoopbackAudio : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last LoopbackAudio to wake wins. Effects read it in Start, which
        /// Unity runs after the Awakes.
        /// </summary>
        public static LoopbackAudio instance;

        // Spectrum bins (a power of two, 64 to 8192) and the gain of the PostScaled strategy
        public int spectrumSize = 256;
        public float postScale = 2f;

        private float[] left;
        private float[] right;
        private float[] raw;
        private float[] postScaled;
        private float energy;
        /// <summary>
        /// -1 never equals a frame count, so the first read always analyses.
        /// </summary>
        private int analysedFrame = -1;

        // Mean of the PostScaled spectrum: how loud the whole spectrum is, 0 to 1
        public float PostScaledEnergy
        {
            get
            {
                Analyse();
                return energy;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        public float[] GetAllSpectrumData(AudioVisualizationStrategy strategy)
        {
            Analyse();
            // Hands out the live arrays. They are overwritten on the next frame's analysis and
            // replaced when spectrumSize changes, so callers must copy anything they keep.
            return strategy == AudioVisualizationStrategy.Raw ? raw : postScaled;
        }

        // The latest samples.Length samples played, left and right averaged
        public void GetOutputData(float[] samples)
        {
            // Allocates a second buffer of the same length on every call.
            float[] other = new float[samples.Length];
            AudioListener.GetOutputData(samples, 0);
            AudioListener.GetOutputData(other, 1);
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (samples[i] + other[i]) / 2f;
            }
        }

        private void Analyse()
        {
            // Analysis runs at most once a frame. A spectrumSize change within the frame forces a
            // fresh pass with new arrays.
            if (analysedFrame == Time.frameCount && raw != null && raw.Length == spectrumSize)
            {
                return;
            }
            analysedFrame = Time.frameCount;
            if (raw == null || raw.Length != spectrumSize)
            {
                left = new float[spectrumSize];
                right = new float[spectrumSize];
                raw = new float[spectrumSize];
                postScaled = new float[spectrumSize];
            }
            AudioListener.GetSpectrumData(left, 0, FFTWindow.Blackman);
            AudioListener.GetSpectrumData(right, 1, FFTWindow.Blackman);

            float sum = 0f;
            for (int i = 0; i < spectrumSize; i++)
            {
                raw[i] = (left[i] + right[i]) / 2f;
                postScaled[i] = Mathf.Clamp01(raw[i] * postScale);
                sum += postScaled[i];
            }
            // Example: 256 bins at 0.6 raw with postScale 2 clamp to 1 each, giving an energy of
            // 1.
            energy = sum / spectrumSize;
        }
    }
}
