/*
 * Glass land play theme. StartPlayEnvSound starts a coroutine that waits 0.8 seconds and then
 * plays the glass land environment effect at full volume.
 */
using System.Collections;
using UnityEngine;
using EvroVan.Manager.Audio;
using Elvinex.Util;

public class GlassLandPlay : ThemeBase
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
        EffectAudioManager.playSound(EffectSound.GlassLandPlaySceneEnvSound, volume: 1f, path: "audios/effect_sounds");
    }
}
