/*
 * Base for the play-scene themes; StartPlayEnvSound does nothing unless a subclass overrides it.
 */
using UnityEngine;
using EvroVan.Manager.Audio;
using Elvinex.Util;

public class ThemeBase : MonoBehaviour
{
    protected float envSoundDelay = 0.8f;

    void Start()
    {
    }

    public virtual void StartPlayEnvSound() {
    }
}
