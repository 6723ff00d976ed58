// Stands in for the Unity engine: AudioSource and the audio mixer. No sound is made; the state set is kept.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        int playFrame = -1;
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float time { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Clips have zero length: a one-shot play is over on the next frame; a looped one plays until stopped.
        public bool isPlaying { get { return playing && (loop || Time.frameCount <= playFrame); } }

        public void Play() { playing = true; playFrame = Time.frameCount; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }

        // Silence: the samples are zero.
        public void GetOutputData(float[] samples, int channel) { System.Array.Clear(samples, 0, samples.Length); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Assertions
{
    // The scripts import the namespace and call none of its assertions.
    public static class Assert
    {
    }
}
