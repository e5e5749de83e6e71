/*
 * Yes/no popup whose OK choice opens the support FAQ page in the external browser, with device and
 * app identifiers as query parameters. Every exit hides the popup with "yes" or "no" for the
 * caller to act on.
 */
using UnityEngine;
using UnityEngine.UI;

using Alpha;

using PriveLio;

public class FeedbackPopup : APPopupHandler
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

        SendFeedback();

        Hide("yes");
    }

    void SendFeedback()
    {
        string adid = Profile.ADID;
        string appVersion = NativeInterface.GetBundleVersion();
        string os = Application.platform.ToString();
        // The query carries the advertising id, the app id with spaces removed, the bundle
        // version, the runtime platform name and the publisher segment from GetPubId.
        string appId = PriveLio.Context.BMPlatform.appID.Replace(" ", string.Empty);
        string pubid = GetPubId();

        Debug.Log(pubid);

        string url = string.Format("http://help.privelio.com/faq/?adid={0}&appid={1}&app_version={2}&os={3}&pubid={4}", adid, appId, appVersion, os, pubid);
        // A recover point named "support" is set before the app is left through OpenURL.
        PriveLio.Platform.SetRecoverPoint("support");
        Application.OpenURL(url);
    }

    string GetPubId()
    {
        var bid = NativeInterface.GetBundleIdentifier();
        Debug.Log("bundleId");
        // Picks the publisher segment of the bundle identifier by its prefix. "com.a.b" gives "a",
        // "kr.a.b" gives "b", and any other prefix gives an empty string.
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
}
