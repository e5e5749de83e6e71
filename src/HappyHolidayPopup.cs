/*
 * One-time seasonal popup that grants a fixed 100 coins on OK, close or escape, flies one coin
 * effect across the popup, then hides itself. IsGetHappyHolidayPopup decides whether it is offered
 * at all. OnWillEnter writes the "HAPPY_HOLIDAY" flag, so the popup appears only once even if the
 * player leaves without claiming.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Alpha;
using TMPro;

public class HappyHolidayPopup : APPopupHandler
{
    [SerializeField] TextMeshProUGUI coinText;
    [SerializeField] Transform startPos;
    [SerializeField] Transform endPos;

    bool isGet = false;

    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");

        isGet = false;

        coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));

        // Written on entry, not on claim, so the popup counts as seen as soon as it opens.
        PlayerPrefs.SetInt("HAPPY_HOLIDAY", 1);
        PlayerPrefs.Save();
    }

    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    public static bool IsGetHappyHolidayPopup()
    {
        // Returns true only if the popup has never been shown and the current time falls inside a
        // fixed one-day window, both ends included.
        if (PlayerPrefs.HasKey("HAPPY_HOLIDAY")) return false;

        var st1 = new System.DateTime(2018, 12, 25, 0, 0, 0);
        var st2 = new System.DateTime(2018, 12, 26, 0, 0, 0);
        var cur = System.DateTime.Now;

        if (cur < st1) return false;
        if (cur > st2) return false;

        return true;
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) OnEscape();
    }

    public void OnClickClose()
    {
        if (isGet) return;

        APSound.Play("btn");
        GetReward();
    }

    void OnEscape()
    {
        if (isGet) return;
        if (IsPlayingAnimation) return;

        if (APPopupManager.CurrentPopup != this) return;

        GetReward();
    }

    public void OnClickOK()
    {
        if (isGet) return;

        APSound.Play("btn");

        GetReward();
    }

    void GetReward()
    {
        // Set before the grant so a second tap or escape during the animation is ignored.
        isGet = true;

        PriveLio.Wallet.Gain("coin", 100, "happyholiday");

        PriveLio.Wallet.Save();

        StartCoroutine(CoRubyAnimation());
    }

    IEnumerator CoRubyAnimation()
    {
        var ri = Singleton<ObjectPoolManager>.Instance.GetObject<RubyItem>("RubyItem");
        // Refreshes the coin label when the effect lands. The wallet is already credited by then.
        ri.StartMove(startPos.position, endPos.position, () =>
        {
            coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));
        });

        yield return new WaitForSeconds(1.3f);

        Hide();
    }
}
