/*
 * Plays a click sound and a stroke animation when the cat is clicked, and can queue a second
 * animation that plays three seconds after CheckAnimation is called. PlayAnimation sets isPlaying
 * and only CheckAnimation clears it, so while it stays set every click is ignored. The coroutine
 * field holds the pending three-second delay so that a stroke can cancel it.
 */
using System.Collections;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using UnityEngine;
using UnityEngine.EventSystems;

// 圣诞猫咪动画

public class ChristmasCat : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Handle of the pending delay started by CheckAnimation; it is still non-null after the
    /// coroutine has finished, and stopping a finished one does nothing.
    /// </summary>
    public Coroutine coroutine;
    public Animator animator;
    public bool isPlaying;

    public void OnPointerDown(PointerEventData eventData)
    {
        EffectAudioManager.playSound(EffectSound.HomeClickCat);
        PlayStrokeAni();
    }

    public void ChooseRandomAnimationToPlay()
    {
        // 播放动画
        PlayAnimation(ChristmasAnimationName.exhaleAndRubHands);
    }

    /// <summary>
    /// Waits three seconds, then starts the next animation, which sets isPlaying again.
    /// </summary>
    public IEnumerator CatAnimationController()
    {
        yield return new WaitForSeconds(3f);
        ChooseRandomAnimationToPlay();
    }

    // 播放抚摸动画
    public void PlayStrokeAni()
    {
        // Any animation started through PlayAnimation blocks the stroke, including the delayed
        // one, until CheckAnimation runs.
        if (isPlaying)
        {
            return;
        }

        if (coroutine != null)
        {
            // Cancels the pending three-second delay so it cannot replace the stroke partway
            // through.
            StopCoroutine(coroutine);
        }

        PlayAnimation(ChristmasAnimationName.beStroke);
    }

    // 检查动画
    public void CheckAnimation()
    {
        isPlaying = false;
        coroutine = StartCoroutine(CatAnimationController());
    }

    // 播放动画
    public void PlayAnimation(string animationName)
    {
        this.isPlaying = true;
        // Layer 0 at normalized time 0 restarts the state from its first frame even if that state
        // is already playing.
        this.animator.Play(animationName, 0, 0);
    }

    private void Start()
    {
    }
}
