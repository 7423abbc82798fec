// Stand-in for Unity's AudioSource and AudioClip: playback state kept against the clock, no sound device.
namespace UnityEngine {
    public sealed class AudioClip : Object {
        // Blank clips (the bundle stand-in's placeholders) last no time.
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour {
        float vol = 1f, startedAt;
        bool playing;
        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => playing && clip != null && (loop || Time.time - startedAt < clip.length);

        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }
}
