/*
 * Beach play theme. Overriding StartPlayEnvSound, it starts a coroutine that waits 0.8 seconds and
 * then plays the beach environment effect at full volume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvroVan.Manager.Audio;
using Elvinex.Util;

public class BeachPlay : ThemeBase
{
    // Start is called before the first frame update
    void Start()
    {

    }

    public override void StartPlayEnvSound() {
        StartCoroutine(DelayPlayEnvSound());
    }

    IEnumerator DelayPlayEnvSound() {
        yield return new WaitForSeconds(envSoundDelay);
        EffectAudioManager.playSound(EffectSound.BeachPlaySceneEnvSound, volume: 1f, path: "audios/effect_sounds");
    }
}
