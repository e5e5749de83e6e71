/*
 * Rating prompt whose OK opens the store page and hides with "yes", while Cancel, Close and Escape
 * hide with "no". ResultPopup's rating chain shows ThankyouPopup only on "yes".
 */
using UnityEngine;
using UnityEngine.UI;
using Alpha;
using DG.Tweening;
using PriveLio;
using static PriveLio.Context;
using PriveLio.Store;

public class RatePopup : APPopupHandler
{
    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");
    }
    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    public void OnClickClose()
    {
        APSound.Play("btn");
        Hide("no");
    }

    void OnEscape()
    {
        if (this.IsPlayingAnimation)
            return;

        if (APPopupManager.CurrentPopup != this)
            return;
        Hide("no");
    }

    public void OnClickCancel()
    {
        APSound.Play("btn");
        Hide("no");
    }

    public void OnClickOK()
    {
        APSound.Play("btn");
        // The store is opened before hiding, so "yes" is reported only after the request has been
        // made.
        SendRate();
        Hide("yes");
    }

    private void SendRate()
    {
        UncleBill.OpenStore();
    }
}
