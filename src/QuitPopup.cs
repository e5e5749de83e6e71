/*
 * Confirmation popup that either abandons the current round or exits the application, depending on
 * the string it was opened with. Yes acts on that choice, while No, Close and Escape only hide it.
 */
using UnityEngine;
using Alpha;
using BNB;
using TMPro;

public class QuitPopup : APPopupHandler
{
    [SerializeField] private TextMeshProUGUI text;
    /// <summary>
    /// True after opening with "play", so Yes returns to LevelPage instead of calling
    /// Application.Quit.
    /// </summary>
    private bool isPlayPage;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");

        // With a null param neither the flag nor the text changes, so both keep the values from
        // the previous opening.
        if (param != null)
        {
            string str = param as string;

            if (str.Equals("play"))
            {
                isPlayPage = true;
                text.text = string.Format("Are you sure you want to\ngive up this round?");
            }
            else
            {
                isPlayPage = false;
                text.text = string.Format("<size=28>Are you sure you want to quit?</size>");
            }
        }
    }
    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    public void OnClickClose()
    {
        APSound.Play("btn");
        Hide();
    }

    void OnEscape()
    {
        // Escape is ignored during a transition or while another popup is on top, so only the
        // settled topmost popup reacts.
        if (this.IsPlayingAnimation)
            return;

        if (APPopupManager.CurrentPopup != this)
            return;
        Hide(null);
    }

    public void OnClickNo()
    {
        APSound.Play("btn");
        Hide();
    }

    public void OnClickYes()
    {
        APSound.Play("btn");

        if (isPlayPage)
        {
            Hide();
            APPageManager.Change("LevelPage");
        }
        else
        {
            Application.Quit();
        }
    }
}
