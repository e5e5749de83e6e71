/*
 * Offers to continue the level for 200 coins. It reports "yes" after payment, or "no" from Close,
 * No Thanks or Escape. No Thanks appears after one second and fades in, and isAnimation blocks
 * input for that 1.5 s. isClicked lets only the first choice through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alpha;
using DG.Tweening;
using BNB;
using PriveLio;
using PriveLio.Store;
using TMPro;
using DataBuilder;
using Data;
using Data.SaveData;

public class RevivalPopup : APPopupHandler
{
    [SerializeField] private GameObject btnNoThanks;
    [SerializeField] private Image btnNoThanksBg;
    [SerializeField] private TextMeshProUGUI btnNoThanksText;
    [SerializeField] private TextMeshProUGUI coinText;

    /// <summary>
    /// Coins deducted on revival; OnClickPlay compares the balance against it before spending.
    /// </summary>
    const int revivalCost = 200;
    public const string FIRST_REVIVAL_LEVEL = "FIRST_REVIVAL_LEVEL";

    /// <summary>
    /// Latches on the first accepted choice so repeated taps or Escape cannot call Hide twice. It
    /// is reset on opening and when the store popup closes.
    /// </summary>
    private bool isClicked;
    private bool isAnimation;

    public override void OnWillEnter(object param)
    {
        APSound.Play("revival");

        coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
        isClicked = false;
        isAnimation = false;

        btnNoThanks.SetActive(false);
        btnNoThanksBg.color = btnNoThanksText.color = new Color(1f, 1f, 1f, 0);

        StartCoroutine(CoAnimation());
    }
    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    IEnumerator CoAnimation()
    {
        isAnimation = true;

        yield return new WaitForSeconds(1f);

        btnNoThanks.SetActive(true);
        btnNoThanksBg.DOColor(Color.white, 0.5f);
        btnNoThanksText.DOColor(Color.white, 0.5f);

        yield return new WaitForSeconds(0.5f);

        isAnimation = false;
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    void OnEscape()
    {
        if (isAnimation)
            return;

        if (isClicked)
            return;

        if (this.IsPlayingAnimation)
            return;

        if (APPopupManager.CurrentPopup != this)
            return;

        isClicked = true;

        Hide("no");
    }

    public void OnClickClose()
    {
        if (isAnimation)
            return;

        if (isClicked)
            return;

        APSound.Play("btn");
        isClicked = true;

        Hide("no");
    }

    public void OnClickNoThanks()
    {
        if (isAnimation)
            return;

        if (isClicked)
            return;

        APSound.Play("btn");
        isClicked = true;

        Hide("no");
    }

    public void OnClickPlay()
    {
        if (isAnimation)
            return;

        if (isClicked)
            return;

        APSound.Play("btn");
        isClicked = true;

        // Short on coins: the store opens instead, and clearing isClicked in its callback lets the
        // player press Play again after returning.
        if (Wallet.GetItemCount("coin") < revivalCost)
        {
            APPopupManager.Show("StorePopup", APPageManager.CurrentPage, (p) =>
            {
                isClicked = false;
            });
        }
        else
        {
            // Spent and saved before the label update and Hide, so the popup closes showing the
            // new balance.
            Wallet.Use("coin", revivalCost, "revival");
            Wallet.Save();

            coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));

            Hide("yes");
        }
    }
}
