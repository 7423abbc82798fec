// Stand-in for Unity's ParticleSystem and the modules the game sets: state only, no particles are simulated.
namespace UnityEngine {
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component {
        bool playing;
        internal MinMaxCurve startSize = 1f;
        internal int rowIndex;
        internal float radius = 1f;
        public bool isPlaying => playing;

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) p.playing = true; }
        public void Stop() => Stop(true);
        /// <summary>
        /// stopBehavior is ignored; in Unity, StopEmittingAndClear also removes the live particles,
        /// but none exist in this stub.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Systems(withChildren)) p.playing = false; }
        public void Clear() => Clear(true);
        /// <summary>
        /// Clear and Emit below do nothing, as no particles are kept; Unity removes or spawns
        /// particles.
        /// </summary>
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public MainModule main => new MainModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public SubEmittersModule subEmitters => new SubEmittersModule(this);

        public struct MinMaxCurve {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MainModule {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
        }
        public struct TextureSheetAnimationModule {
            readonly ParticleSystem ps;
            internal TextureSheetAnimationModule(ParticleSystem ps) { this.ps = ps; }
            public int rowIndex { get => ps.rowIndex; set => ps.rowIndex = value; }
        }
        public struct ShapeModule {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get => ps.radius; set => ps.radius = value; }
        }
        // Sub-emitters are the system's child systems; the views carry no particle data, so a
        // system without one gets a blank child system, as an authored effect would have.
        public struct SubEmittersModule {
            readonly ParticleSystem ps;
            internal SubEmittersModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystem GetSubEmitterSystem(int index) {
                var t = ps.transform;
                for (int i = 0, n = 0; i < t.childCount; i++) {
                    var sub = t.GetChild(i).GetComponent<ParticleSystem>();
                    if (sub != null && n++ == index) return sub;
                }
                var go = new GameObject("SubEmitter");
                go.transform.SetParent(t, false);
                return go.AddComponent<ParticleSystem>();
            }
        }
    }
}
