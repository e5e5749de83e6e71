/*
 * Settings popup that copies push-notification and sound state into two toggles on entry and
 * writes toggle changes back. It also offers help, contact and privacy links. Help hides the popup
 * with "help" for the caller to handle, while contact and privacy open external web pages after
 * setting a recover point. Close and escape hide it with no result.
 */
using UnityEngine;
using UnityEngine.UI;

using Alpha;

public class LevelSettingPopup : APPopupHandler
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

        // The sound toggle shows only the BGM flag, though OnClickSound writes both BGM and SFX
        // from it.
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

    public void OnClickHelp()
    {
        APSound.Play("btn");
        Hide("help");
    }

    public void OnClickPush()
    {
        // Returns early when the stored state already matches the toggle, so a call with no change
        // neither re-registers nor plays a sound.
        if (APLNManager.IsEnabled == pushToggle.isOn) return;

        APLNManager.IsEnabled = pushToggle.isOn;

        // The stored flag is updated first; then turning on registers notifications and turning
        // off unregisters them.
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
        // One toggle drives both music and sound effects, and the choice is saved at once.
        APSound.EnableBGM = APSound.EnableSFX = soundToggle.isOn;
        APSound.Save();

        APSound.Play("btn");
    }

    public void OnClickContact()
    {
        APSound.Play("btn");

        SendFeedback();
    }

    void SendFeedback()
    {
        string adid = PriveLio.Profile.ADID;
        string appVersion = PriveLio.NativeInterface.GetBundleVersion();
        string os = Application.platform.ToString();
        string appId = PriveLio.Context.BMPlatform.appID.Replace(" ", string.Empty);
        string pubid = GetPubId();

        Debug.Log(pubid);

        // Uses the same query parameters as the feedback popup: advertising id, app id without
        // spaces, bundle version, platform and publisher segment.
        string url = string.Format("https://help.privelio.com/faq/?adid={0}&appid={1}&app_version={2}&os={3}&pubid={4}", adid, appId, appVersion, os, pubid);
        PriveLio.Platform.SetRecoverPoint("support");
        Application.OpenURL(url);
    }

    string GetPubId()
    {
        var bid = PriveLio.NativeInterface.GetBundleIdentifier();
        Debug.Log("bundleId");
        // Prefix "com" takes the second dot-separated segment, "kr" takes the third, and any other
        // prefix yields an empty string.
        var splitstr = bid.Split('.');
        var returnstr = string.Empty;
        if (splitstr[0] == "kr")
        {
            returnstr = splitstr[2];
        }
        else if (splitstr[0] == "com")
        {
            returnstr = splitstr[1];
        }
        return returnstr;
    }

    public void OnClickGDPR()
    {
        string os = Application.platform.ToString();
        // Passes the platform name so the privacy page can vary by OS. A recover point named
        // "privacypolicynotice" is set before the app is left.
        string url = string.Format("https://help.privelio.com/faq/terms_private?os={0}", os);
        PriveLio.Platform.SetRecoverPoint("privacypolicynotice");
        Application.OpenURL(url);
    }
}
