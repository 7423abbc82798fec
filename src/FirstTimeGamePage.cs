/*
 * Shows the intro window for the very first song. Start localizes labels, shrinks the CD, texts
 * and play button to zero scale, calls GameManager.AsyncInit, and plays an entrance timeline.
 * SetData fills in the song name and artist and wires the play button. Pressing it raises
 * PlayBtnOnClick, removes the window and stops background song 10002, which the timeline started
 * at 1.7 s.
 */
using System;
using Elvinex.UI;
using Elvinex.Util;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Random = UnityEngine.Random;

public class FirstTimeGamePage : WindowBase
{
    public GameObject titleGameObject;
    public GameObject CD;
    public Text AuthorText;
    public Image CdImage;
    public Button playBtn;
    public Text songNameText;
    public Image cdCycleLight;
    public ParticleSystem flashStar;
    public Text PlayFirstSong;
    public Text PlayText;

    public UnityEvent PlayBtnOnClick = new UnityEvent();

    // Use this for initialization
    void Start()
    {
        LogTimeUtil logTime = new LogTimeUtil("FTGP.Start", 10);
        PlayFirstSong.text = Facade.LanguageService.GetBaseShowName("PlayFirstSong");
        PlayText.text = Facade.LanguageService.GetBaseShowName("Play");
        logTime.Log("Get Language");

        SetAllContentOriginStatus();
        logTime.Log("SetAllContentOriginStatus");
        GameManager.AsyncInit();
        // Kept hidden until the timeline's first callback shows it and slides it in.
        titleGameObject.SetActive(false);
        StartAnimation();
    }

    void StartAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        // At 0.5 s the CD grows and spins three turns over 0.9 s while the light ring bursts out.
        // Song name, artist and play button pop in at 0.9, 1.0 and 1.1 s, and the flash star
        // appears at 1.5 s. At 1.7 s music starts and the CD begins a slow endless spin.
        sequence
            .InsertCallback(0, () =>
            {
                titleGameObject.SetActive(true);
                // From() makes this the start point, so the title drops from Screen.height / 2 +
                // 600 to its layout position. On a 1920-pixel-high screen it starts at y 1560.
                titleGameObject.transform.DOLocalMove(new Vector3(0, Screen.height / 2 + 600, 0), 0.7f, false)
                    .From().SetEase(Ease.InOutBack);
            })
            .Insert(0.5f, CD.transform.DOScale(1.0f, 0.4f).SetEase(Ease.OutQuad))
            .Insert(0.5f,
                CD.transform.DORotate(new Vector3(0, 0, 1080), 0.9f, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad))
            .InsertCallback(1.5f, () => { ShowFlashStar(); })
            .InsertCallback(0.5f, () => { CdCycleLightComeOut(); })
            .Insert(0.9f, songNameText.transform.DOScale(Vector3.one, 0.3f))
            .Insert(1.0f, AuthorText.transform.DOScale(Vector3.one, 0.3f))
            .Insert(1.1f, playBtn.transform.DOScale(Vector3.one, 0.3f))
            .InsertCallback(1.7f, () => SongManager.Instance.PlayBackgroundSong(10002))
            .InsertCallback(1.7f, () =>
            {
                // Unity's null check reports a destroyed object as null, so the spin is skipped if
                // the window was removed before 1.7 s.
                if (CD != null)
                {
                    // One full turn every 10 seconds, repeated forever.
                    CD.transform.DORotate(new Vector3(0, 0, 360), 10f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear)
                        .SetLoops(-1, LoopType.Restart);
                }
            });
    }

    void CdCycleLightComeOut()
    {
        cdCycleLight.gameObject.SetActive(true);
        cdCycleLight.transform.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuad);
        // The fade lasts 0.8 s, twice the scale time, so the ring keeps fading after it stops
        // growing.
        cdCycleLight.DOFade(0, 0.8f).SetEase(Ease.OutQuad);
    }

    void ShowFlashStar()
    {
        flashStar.gameObject.SetActive(true);
    }

    void SetAllContentOriginStatus()
    {
        // Zero scale is the starting point for the timeline's DOScale tweens.
        CD.transform.localScale = Vector3.zero;
        AuthorText.transform.localScale = Vector3.zero;
        songNameText.transform.localScale = Vector3.zero;
        playBtn.transform.localScale = Vector3.zero;
    }

    public void SetData(SongVO songVo)
    {
        songNameText.text = songVo.showName;
        AuthorText.text = songVo.showArtist;

        // Each SetData call adds another listener, so calling it twice would run this handler
        // twice per click.
        playBtn.onClick.AddListener(() =>
        {
            PlayBtnOnClick.Invoke();
            Remove();
            SongManager.Instance.StopBackgroundSong(10002);
        });
    }

    public override void Remove()
    {
        OnWindowRemove.Invoke(this, true);
        Destroy(this.gameObject);
    }
}
