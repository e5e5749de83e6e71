/*
 * In-game pause settings popup that syncs push and sound toggles the same way as the level
 * settings popup. It hides with a result string that tells the caller what to do next: "home",
 * "help" or "reset", or no result for play, close and escape. It also opens the privacy page
 * externally.
 */
using UnityEngine;
using UnityEngine.UI;

using Alpha;

public class PlaySettingPopup : APPopupHandler
{
    [SerializeField] Toggle pushToggle = null;
    [SerializeField] Toggle soundToggle = null;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) OnEscape();
    }

    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");

        soundToggle.isOn = APSound.EnableBGM;
        pushToggle.isOn = APLNManager.IsEnabled;
    }

    public override void OnDidEnter(object param)
    {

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
        if (IsPlayingAnimation) return;

        if (APPopupManager.CurrentPopup != this) return;

        Hide();
    }

    /// <summary>
    /// Resuming play works the same as closing: a hide with no result.
    /// </summary>
    public void OnClickPlay()
    {
        APSound.Play("btn");
        Hide();
    }

    public void OnClickHome()
    {
        APSound.Play("btn");
        Hide("home");
    }

    public void OnClickHelp()
    {
        APSound.Play("btn");
        Hide("help");
    }

    public void OnClickPush()
    {
        // The early return keeps a call with no real change from re-registering notifications or
        // playing the click sound.
        if (APLNManager.IsEnabled == pushToggle.isOn) return;

        APLNManager.IsEnabled = pushToggle.isOn;

        if (pushToggle.isOn)
        {
            APLNManager.RegisterInOrder();
        }
        else
        {
            APLNManager.Unregister();
        }

        APSound.Play("btn");
    }

    public void OnClickSound()
    {
        // Both music and sound effects follow the single toggle, and the setting is saved
        // immediately.
        APSound.EnableBGM = APSound.EnableSFX = soundToggle.isOn;
        APSound.Save();

        APSound.Play("btn");
    }

    public void OnClickReset()
    {
        APSound.Play("btn");
        Hide("reset");
    }

    public void OnClickGDPR()
    {
        string os = Application.platform.ToString();
        string url = string.Format("https://help.privelio.com/faq/terms_private?os={0}", os);
        PriveLio.Platform.SetRecoverPoint("privacypolicynotice");
        Application.OpenURL(url);
    }
}
