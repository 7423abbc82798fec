/*
 * Flies a burst of small objects (coins, cat food) from one point to another: they leave one
 * after another, OnParticleEnter fires as each one reaches the target, and OnParticleFlyComplete
 * fires once when the last has arrived.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinex.UI
{
    public class ParticleFlyToTarget : MonoBehaviour
    {
        public UnityEvent OnParticleEnter = new UnityEvent();
        public UnityEvent OnParticleFlyComplete = new UnityEvent();

        public float flyTime = 0.8f;        // seconds one particle takes to reach the target
        public float emitInterval = 0.05f;  // seconds between two particles leaving

        public void burst(int count, Vector3 from, Vector3 to)
        {
            StartCoroutine(Fly(count, from, to));
        }

        private IEnumerator Fly(int count, Vector3 from, Vector3 to)
        {
            var particles = new Transform[count];
            var elapsed = 0f;
            var arrived = 0;
            while (arrived < count)
            {
                yield return null;
                elapsed += Time.deltaTime;
                // All take the same time, so they arrive in the order they left.
                for (var i = arrived; i < count; i++)
                {
                    var progress = (elapsed - i * emitInterval) / flyTime;
                    if (progress < 0)
                    {
                        break;
                    }
                    if (particles[i] == null)
                    {
                        particles[i] = new GameObject("Particle").transform;
                        particles[i].SetParent(transform);
                    }
                    particles[i].position = Vector3.Lerp(from, to, progress);
                    if (progress >= 1)
                    {
                        Destroy(particles[i].gameObject);
                        arrived++;
                        OnParticleEnter.Invoke();
                    }
                }
            }
            OnParticleFlyComplete.Invoke();
        }
    }
}
