/*
 * Beach home sounds. Start plays the wave sound through the background audio manager at full
 * volume. PlaySeaGullSound plays the gull effect at 0.3 volume, but only when
 * RandomByProbability(50) returns true.
 */
using UnityEngine;
using EvroVan.Manager.Audio;
using Elvinex.Util;

public class BeachHome : MonoBehaviour

{
    void Start()
    {
        PlayBgWaveSound();
    }

    public void PlayBgWaveSound() {
        BgAudioManager.playSound(BgSound.BeachHomeSceneWaveSound, volume: 1f, path: "audios/bg_sounds");
    }

    public void PlayWaveSound() {
    }

    public void PlaySeaGullSound() {
        if (RandomUtil.RandomByProbability(50)) {
            EffectAudioManager.playSound(EffectSound.BeachHomeSceneSeaGull, volume: 0.3f, path: "audios/effect_sounds");
        }
    }
}
