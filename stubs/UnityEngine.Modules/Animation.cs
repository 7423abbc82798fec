// Stand-in for Unity's Animator and Animation: no clips exist, so playing only changes their state.
namespace UnityEngine {
    public sealed class Animator : Behaviour {
        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public sealed class Animation : Behaviour {
        public bool isPlaying { get; private set; }
        public bool Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
