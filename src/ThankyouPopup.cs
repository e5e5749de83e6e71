using UnityEngine;

using Alpha;

/// <summary>
/// Thanks the player at the end of the rating flow and records that it was shown.
/// </summary>
public class ThankyouPopup : APPopupHandler
{
    private const string RATE_THANKYOU = "RATE_THANKYOU";

    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");

        PlayerPrefs.SetInt(RATE_THANKYOU, 1);
        PlayerPrefs.Save();
    }

    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) OnEscape();
    }

    void OnEscape()
    {
        if (IsPlayingAnimation) return;

        if (APPopupManager.CurrentPopup != this) return;

        Hide();
    }

    public void OnClickClose()
    {
        APSound.Play("btn");
        Hide();
    }

    public void OnClickOK()
    {
        APSound.Play("btn");
        Hide();
    }
}
