using UnityEngine;

using Alpha;

using PriveLio;

/// <summary>
/// Notice shown once after the app's version changed.
/// </summary>
public class UpdatePopup : APPopupHandler
{
    private const string APP_VERSION = "APP_VERSION";

    /// <summary>
    /// Stores the app's version and tells whether it differs from the stored one; false on the
    /// first run, when none is stored yet.
    /// </summary>
    public static bool CheckUpdatePopup()
    {
        string version = NativeInterface.GetBundleVersion();
        string stored = PlayerPrefs.GetString(APP_VERSION, string.Empty);
        if (stored == version) return false;

        PlayerPrefs.SetString(APP_VERSION, version);
        PlayerPrefs.Save();
        return stored != string.Empty;
    }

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
