/*
 * Playground play theme. StartPlayEnvSound starts a coroutine that waits 0.8 seconds and then
 * plays the playground environment effect at 0.3 volume.
 */
using System.Collections;
using UnityEngine;
using EvroVan.Manager.Audio;
using Elvinex.Util;

public class PlayGroundPlay : ThemeBase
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
        EffectAudioManager.playSound(EffectSound.PlayGroundPlaySceneEnvSound, volume: 0.3f, path: "audios/effect_sounds");
    }
}
