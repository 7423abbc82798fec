/*
 * Night play theme. It plays the night environment effect 0.8 seconds after StartPlayEnvSound. On
 * Start it builds a screen rect from the main camera and then moves bottom to the lower edge.
 * DOMoveY with a zero duration sets the position instantly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EvroVan.Manager.Audio;
using Elvinex.Util;

public class night_play : ThemeBase
{
    public GameObject bottom;
    private Rect _screenRect;
    
    // Start is called before the first frame update
    void Start()
    {
        SetScreenRect();
        SetBottomPos();
    }

    public override void StartPlayEnvSound() {
        StartCoroutine(DelayPlayEnvSound());
    }

    IEnumerator DelayPlayEnvSound() {
        yield return new WaitForSeconds(envSoundDelay);
        EffectAudioManager.playSound(EffectSound.NightPlaySceneEnvSound, volume: 1f, path: "audios/effect_sounds");
    }

    void SetScreenRect() {
        float height = 7.5f;
        // For example, an aspect of 0.5 gives width 15. The rect then starts at y -7.5 with height
        // 15, so yMax is 7.5 and bottom moves to -7.5.
        float width = height / Camera.main.aspect;
        _screenRect = new Rect(-height / 2, - width / 2, height, width);
    }

    void SetBottomPos() {
        bottom.transform.DOMoveY(-_screenRect.yMax, 0);
    }
}
