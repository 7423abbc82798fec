/*
 * Rain play theme. It plays the rain environment effect 0.8 seconds after StartPlayEnvSound. On
 * Start it lays out the scene pieces against a screen rect based on the camera aspect: city and
 * cityLight go to the negated yMax, and thunder and skyLight go to yMax. All of these use local
 * positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EvroVan.Manager.Audio;
using Elvinex.Util;

public class rain_play : ThemeBase
{
    public GameObject city;
    public GameObject cityLight;
    public GameObject thunder;
    public GameObject skyLight;
    private Rect _screenRect;
    
    // Start is called before the first frame update
    void Start()
    {
        SetPos();
    }

    public override void StartPlayEnvSound() {
        StartCoroutine(DelayPlayEnvSound());
    }

    IEnumerator DelayPlayEnvSound() {
        yield return new WaitForSeconds(envSoundDelay);
        EffectAudioManager.playSound(EffectSound.RainPlaySceneEnvSound, volume: 1f, path: "audios/effect_sounds");
    }

    void SetPos() {
        // Must run first, because the three setters below all read _screenRect.
        SetScreenRect();
        SetCityPos();
        SetThunderPos();
        SetSkyLight();
    }

    void SetScreenRect() {
        float height = 7.5f;
        // yMax works out to width / 2; for example, an aspect of 0.5 gives 15 / 2 = 7.5, which
        // places the city at -7.5 and the thunder at 7.5.
        float width = height / Camera.main.aspect;
        _screenRect = new Rect(-height / 2, - width / 2, height, width);
    }

    void SetCityPos() {
        Vector3 p1 = city.transform.localPosition;
        // Both vectors copy city's local position, so cityLight also takes city's x and z, not
        // only the shared y.
        Vector3 p2 = city.transform.localPosition;
        p1.y = -_screenRect.yMax;
        p2.y = -_screenRect.yMax;
        city.transform.localPosition = p1;
        cityLight.transform.localPosition = p2;
    }

    void SetThunderPos() {
        Vector3 p = thunder.transform.localPosition;
        p.y = _screenRect.yMax;
        thunder.transform.localPosition = p;
    }

    void SetSkyLight() {
        Vector3 p = skyLight.transform.localPosition;
        p.y = _screenRect.yMax;
        skyLight.transform.localPosition = p;
    }
}
