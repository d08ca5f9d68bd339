using UnityEngine;

namespace Assets.Scripts.ReactiveEffects.Base
{
    // Base of the effects that follow what the system is playing, through LoopbackAudio
    public class VisualizationEffectBase : MonoBehaviour
    {
        // The analyser of the captured audio, taken on Start
        protected LoopbackAudio LoopbackAudio;

        public AudioVisualizationStrategy AudioVisualizationStrategy = AudioVisualizationStrategy.PostScaled;

        // Inclusive range of spectrum bins the effect follows, and the single bin some effects follow
        public int startSampleIndex;
        public int endSampleIndex = 32;
        public int AudioSampleIndex;

        // Smoothing rate, and this effect's own gain on top of AudioControls' global one
        public float damping = 4f;
        public float visualiserAmpMod = 1f;

        // Number of latest samples GetAllAudioData measures (bufferDuration seconds at sampleRate)
        public float bufferDuration = 0.05f;
        public int sampleRate = 48000;
        /// <summary>
        /// The default 2400 is 0.05 s × 48000. Nothing here recomputes it, so bufferDuration and
        /// sampleRate only count where a subclass derives maxSamples from them.
        /// </summary>
        public int maxSamples = 2400;

        private float[] samples = new float[0];

        public virtual void Start()
        {
            LoopbackAudio = LoopbackAudio.instance;
        }

        // Loudness (RMS) of the latest maxSamples captured, times the global and the effect's gain
        public float GetAllAudioData()
        {
            // Reallocated only when maxSamples changes, so the buffer is reused across frames.
            if (samples.Length != maxSamples)
            {
                samples = new float[maxSamples];
            }
            LoopbackAudio.GetOutputData(samples);

            float sum = 0f;
            foreach (float sample in samples)
            {
                sum += sample * sample;
            }
            // Max(1, …) keeps a maxSamples of 0 from dividing by zero. Example: every sample at
            // ±0.5 gives an RMS of 0.5 before the gains.
            return Mathf.Sqrt(sum / Mathf.Max(1, samples.Length)) * AudioControls.instance.globalAmplificationModifier * visualiserAmpMod;
        }

        public float[] GetAudioDataArray()
        {
            return LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy);
        }
    }
}
