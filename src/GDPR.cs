/*
 * Shows a two-step consent screen as a lazily created singleton. Show resets it to step one and
 * stores a close callback. Continue first advances to step two, then records agreement, runs the
 * callback and destroys the screen, so the next Show builds a fresh one. Close opens the popup for
 * the current step, and the link buttons open external pages.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GDPR : MonoBehaviour
{

    [SerializeField]
    private GameObject textA;

    [SerializeField]
    private GameObject textB;

    [SerializeField]
    private GameObject popupA;

    [SerializeField]
    private GameObject popupB;

    public enum STATE
    {
        STEP_1,
        STEP_2,
    }

    /// <summary>
    /// Set on quit, so nothing is created while the app shuts down; a destroyed screen is created
    /// again by the next Show.
    /// </summary>
    private static bool applicationIsQuitting = false;

    private static GameObject prefab = null;
    private static GDPR _instance;

    public static bool IsEU
    {
        get
        {
            return PriveLio.Platform.IsEU();
        }
    }

    public static bool IsGDPRAgreed
    {
        get
        {
            return PriveLio.Platform.IsGDPRAgreed;
        }
    }

    /// <summary>
    /// Looks for an existing GDPR in the scene first; if there is none, it instantiates the "GDPR"
    /// resource prefab, which is loaded once and cached in prefab. When several exist, it returns
    /// the one found without creating another. Returns null once quitting has started.
    /// </summary>
    public static GDPR Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (GDPR)FindObjectOfType(typeof(GDPR));

                    if (FindObjectsOfType(typeof(GDPR)).Length > 1)
                    {
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        if (prefab == null)
                        {
                            prefab = Resources.Load("GDPR", typeof(GameObject)) as GameObject;
                        }

                        GameObject singleton = Instantiate(prefab);
                        _instance = singleton.GetComponent<GDPR>();
                    }
                }

                return _instance;
            }
        }
    }

    private static object _lock = new object();

    private void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }

    /// <summary>
    /// Each call overwrites any earlier callback and restarts at step one, even if the screen was
    /// already showing step two.
    /// </summary>
    public static void Show(Action onClose)
    {
        Instance.GetComponent<Canvas>().worldCamera = Camera.main;

        Instance.callback = onClose;
        Instance.State = STATE.STEP_1;
        Instance.textA.SetActive(true);
        Instance.textB.SetActive(false);
        Instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// The first click only swaps text A for text B. The second sets the agreement flag, invokes
    /// the callback before destroying the object, and clears _instance so that Instance recreates
    /// the screen on next use.
    /// </summary>
    public void OnClickContinue()
    {
        ButtonSound.Play();
        if (State == STATE.STEP_1)
        {
            State = STATE.STEP_2;
            Instance.textA.SetActive(false);
            Instance.textB.SetActive(true);
        }
        else
        {
            PriveLio.Platform.IsGDPRAgreed = true;
            if (callback != null)
            {
                callback.Invoke();
            }
            gameObject.SetActive(false);
            Destroy(gameObject);
            _instance = null;
        }
    }

    /// <summary>
    /// The popup is chosen by step, and OnClickPopupClose hides both.
    /// </summary>
    public void OnClickClose()
    {
        ButtonSound.Play();
        if (State == STATE.STEP_1)
        {
            Instance.popupA.SetActive(true);
        }
        else
        {
            Instance.popupB.SetActive(true);
        }
    }

    public void OnClickPopupClose()
    {
        ButtonSound.Play();
        Instance.popupA.SetActive(false);
        Instance.popupB.SetActive(false);
    }

    public void OnClickTermOfService()
    {
        ButtonSound.Play();
        Application.OpenURL("http://www.privelio.com/terms-of-service/");
    }

    public void OnClickPrivacyPolicy()
    {
        ButtonSound.Play();
        Application.OpenURL("http://www.privelio.com/privacy-policy/");
    }

    public void OnClickAdPartner()
    {
        ButtonSound.Play();
        Application.OpenURL("http://www.privelio.com/advertising-here/");
    }

    public void OnClickLearnMore()
    {
        ButtonSound.Play();
        Application.OpenURL("https://help.privelio.com/faq/terms_private/127");
    }

    System.Action callback;

    AudioSource _buttonSound;

    /// <summary>
    /// Fetched lazily from this object and cached; Play needs an AudioSource attached here.
    /// </summary>
    public AudioSource ButtonSound
    {
        get
        {
            if (_buttonSound == null)
            {
                _buttonSound = GetComponent<AudioSource>();
            }
            return _buttonSound;
        }
    }

    public STATE State { get; private set; }
}
