/*
 * Five-page help carousel built on a horizontal snapping scroll view. The Prev and Next buttons
 * drive the scroller, and its IScrollRectSnap callbacks keep the "n/5" page label in sync.
 * OnDidLeave scrolls back to page zero and OnDidEnter resets the label, so each showing starts on
 * the first page.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Alpha;

public class HowToPlayPopup : APPopupHandler, IScrollRectSnap
{
    [SerializeField] APHorizontalScrollRectSnap scrollRectSnap;
    [SerializeField] TextMeshProUGUI pageInfo;


    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) OnEscape();
    }


    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");
    }

    public override void OnDidEnter(object param)
    {
        pageInfo.text = string.Format("1/5");
    }

    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    public override void OnDidLeave()
    {
        scrollRectSnap.Move(0);
    }

    public void OnChangeItem(int itemIndex, RectTransform item)
    {
        // itemIndex is zero-based, so index 2 shows "3/5". The total of 5 is fixed in the text,
        // not read from the scroller.
        pageInfo.text = string.Format("{0}/5", itemIndex + 1);
    }

    public void OnUpdateItem(int itemIndex, RectTransform item)
    {

    }

    public void OnClickClose()
    {
        APSound.Play("btn");
        // Hides with a null result, so the caller receives no choice.
        Hide(null);
    }

    void OnEscape()
    {
        if (IsPlayingAnimation) return;

        if (APPopupManager.CurrentPopup != this) return;

        Hide(null);
    }

    public void OnClickPrev()
    {
        APSound.Play("btn");
        scrollRectSnap.Prev(false);
    }

    public void OnClickNext()
    {
        APSound.Play("btn");
        scrollRectSnap.Next(false);
    }
}
