/*
 * Shows the tutorial overlay for the first game. Start loops a pulsing click marker and a diagonal
 * finger nudge. SetData aligns the marker, the line highlight and the finger vertically with the
 * given hit line, starts the highlight blinking, and shows the "click on the line" instruction.
 * ShowLongKeyNodeWord and ShowReadyWord replace the instruction text for later steps.
 */
using DG.Tweening;
using static EvroVan.Common.Constant;
using UnityEngine;
using UnityEngine.UI;

public class FirstTimeTeachGameUi : MonoBehaviour
{
    public Text teachContentText;
    public GameObject clickPoint;
    public GameObject hitLineOnUi;
    public Image fingerImg;
    public Sprite[] fingerSpretes;
    private int fingerSpriteIndex = 1;

    // Use this for initialization
    void Start()
    {
        PlayClickPointAnim();
        PlayFingerAnim();
    }

    public void PlayClickPointAnim()
    {
        // Shrinks to 0.8 and back every 0.5 s, forever.
        clickPoint.transform.DOScale(0.8f, 0.5f)
            .SetLoops(-1, LoopType.Yoyo);
    }

    public void PlayFingerAnim()
    {
        // With From(), the finger starts 20 units right and 20 down and moves to its layout
        // position, then bounces between the two forever.
        Vector3 localPosition = fingerImg.transform.localPosition;
        localPosition.x += 20;
        localPosition.y -= 20;
        fingerImg.transform.DOLocalMove(localPosition, 0.5f, false)
            .From()
            .SetLoops(-1, LoopType.Yoyo);
    }

    public void SetData(Transform hitLineTransform)
    {
        // Only the world y is copied. Each element keeps its own x and z.
        float y = hitLineTransform.position.y;
        Vector3 clickPointPosition = clickPoint.transform.position;
        clickPointPosition.y = y;
        clickPoint.transform.position = clickPointPosition;
        Vector3 hitLinePosition = hitLineOnUi.transform.position;
        hitLinePosition.y = y;
        hitLineOnUi.transform.position = hitLinePosition;
        // Animates alpha from 0 up to its current value and back, so the line blinks.
        hitLineOnUi.GetComponent<Image>()
            .DOFade(0,0.5f)
            .From()
            .SetLoops(-1, LoopType.Yoyo);

        teachContentText.text = Facade.LanguageService.GetBaseShowName("ClickOnTheLine");
        
        Vector3 fingerImgPosition = fingerImg.transform.position;
        fingerImgPosition.y = y;
        fingerImg.transform.position = fingerImgPosition;
    }

    public void ShowLongKeyNodeWord()
    {
        teachContentText.text = Facade.LanguageService.GetBaseShowName("ClickTheLongKeyNode");
    }
    
    public void ShowReadyWord()
    {
        teachContentText.text = Facade.LanguageService.GetBaseShowName("WellDoneAndStartNow");
    }
}
