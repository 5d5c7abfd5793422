// Stand-in for the Unity engine (not the engine itself): sound. There is no sound device; the
// speaker prints a line for each clip it starts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private float level = 1f;
        private bool playing;
        private float playedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;

        public float volume
        {
            get { return level; }
            set { level = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// True from Play until Stop, or until a clip that does not loop has run out.
        /// </summary>
        public bool isPlaying => playing && clip != null &&
            (loop || Time.realtimeSinceStartup - playedAt < clip.length / Math.Max(Math.Abs(pitch), 0.01f));

        public void Play()
        {
            playing = true;
            playedAt = Time.realtimeSinceStartup;
            Speak(clip, volume);
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Speak(clip, volume * volumeScale);

        private void Speak(AudioClip sound, float loudness)
        {
            Console.WriteLine($"[speaker] {name}: {sound?.name} (pitch {pitch:F2}, volume {loudness:F2})");
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Keeps the values of its exposed parameters.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> exposed;

        public AudioMixer(string name, params string[] exposedParameters)
        {
            this.name = name;
            exposed = exposedParameters.ToDictionary(p => p, p => 0f);
        }

        /// <summary>
        /// False for a name that the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name))
            {
                return false;
            }
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }
}
