/*
 * Makes two ribbons bob forever: each moves linearly to its local Y target over 1.2 s and back,
 * with ribbon3 delayed 0.6 s so they swing in opposite directions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UnlockSongTitle : MonoBehaviour
{
    public Image ribbon2;
    public Image ribbon3;
    
    // Start is called before the first frame update
    void Start()
    {
        PlayAnimation();
    }

    private void PlayAnimation()
    {
        
            Debug.Log(ribbon2);
            // DOLocalMoveY targets the absolute local Y values -20 and 20, not an offset from the
            // start position.
            ribbon2.transform.DOLocalMoveY(-20, 1.2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            ribbon3.transform.DOLocalMoveY(20, 1.2f).SetLoops(-1, LoopType.Yoyo).SetDelay(0.6f).SetEase(Ease.Linear);
    }
}
