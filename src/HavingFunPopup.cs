/*
 * Simple yes/no prompt: OK hides it with "yes", and cancel, close or escape hide it with "no",
 * leaving the caller to act on the answer. Escape is skipped during transitions or when another
 * popup is on top.
 */
using UnityEngine;
using UnityEngine.UI;

using Alpha;

public class HavingFunPopup : APPopupHandler
{
    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");
    }

    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) OnEscape();
    }

    public void OnClickClose()
    {
        APSound.Play("btn");
        Hide("no");
    }

    void OnEscape()
    {
        if (IsPlayingAnimation) return;

        if (APPopupManager.CurrentPopup != this) return;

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

        Hide("yes");
    }
}
