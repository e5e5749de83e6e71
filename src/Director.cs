/*
 * Boots the app. Awake sets 60 fps, listens for Firebase messaging tokens, initializes platform
 * SDKs and disables multi-touch. Start sets up the drag threshold, alarm callbacks, ads and page
 * transitions before opening the first page. Pause and resume register and clear scheduled alarms,
 * and quit unsubscribes the token handler and disposes the Firebase app.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

using Alpha;

using PriveLio;
using static PriveLio.Context;
using PriveLio.Diagnostics;
using PriveLio.Store;

using Firebase.Analytics;
using Firebase.Messaging;

public class Director : MonoBehaviour
{
    [SerializeField]
    EventSystem eventSystem;

    void Awake()
    {
        Application.targetFrameRate = 60;

        FirebaseMessaging.TokenReceived += OnFIRTokenReceived;

        Platform.Init();

        Fabric.Runtime.Fabric.Initialize();

        Input.multiTouchEnabled = false;
    }

    /// <summary>
    /// On first run this picks data set A when GetUniqueIndex(10) is below 5 and B otherwise; on
    /// later runs it reuses the stored choice, with A as the fallback. The result is saved on every
    /// call and also sets the DataContainer postfix and the DWATTHelper prefix, so B gives ".B".
    /// </summary>
    private void SetABTest()
    {
        string dataSet;

        if (BMPlatform.isFirstRun)
        {
            MSRandom random = new MSRandom();
            int rint = random.GetUniqueIndex(10);

            if (rint < 5)
            {
                dataSet = "A";
            }
            else
            {
                dataSet = "B";
            }
        }
        else
        {
            string key = PlayerPrefs.GetString("DataSet", string.Empty);
            dataSet = string.IsNullOrEmpty(key) ? "A" : key;
        }

        DataContainer<Data.Root>.SetPostfix(dataSet);

        PlayerPrefs.SetString("DataSet", dataSet);
        PlayerPrefs.Save();

        DWATTHelper.Prefix = "." + dataSet;
    }

    void Start()
    {
        // Half a centimetre in pixels, since dpi / 2.54 is pixels per centimetre: at 320 dpi this
        // gives (int)(0.5 * 320 / 2.54) = 62.
        eventSystem.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);

        APLNManager.OnRegister.AddListener(OnRegister);

        APLNManager.OnUnregister.AddListener(OnUnregister);

        // Clears earlier registrations at launch; new ones are made only when the app pauses.
        APLNManager.Unregister();

        Wallet.itemChangedCallback += OnMsgItemChange;

        if (!UncleBill.IsRich)
        {
            AdManager.Run(273);
            if (BMPlatform.isFirstRun)
            {
                AdManager.SkipInterstitial(180f);
            }
        }
        else
        {
            AdManager.Stop();
        }

        APPageManager.Transition = new FadeTransition(1f);
        // First run records the UTC time, runs the update-popup check and opens the play page on
        // the pack's first level, so the pack must not be empty.
        if (BMPlatform.isFirstRun)
        {
            PlayerPrefs.SetString("first_run_time", DateTime.UtcNow.ToString());
            PlayerPrefs.Save();
            UpdatePopup.CheckUpdatePopup();
            APPageManager.Change("PlayPage", DataContainer<Data.Root>.Data.pack.levels[0]);
        }
        else
        {
            string s = PlayerPrefs.GetString("first_run_time", string.Empty);
            if (s != string.Empty)
            {
                DateTime prev = DateTime.Parse(s);
                DateTime curr = DateTime.UtcNow;
                // Whole elapsed days, truncated, so 36 hours gives 1. Any launch from 24 to under
                // 48 hours after first run sends af_d1 again, and day 4 onward sends nothing.
                int day = (int)(curr - prev).TotalDays;

                if (day == 1)
                {
                    string eventKey = "af_d1";
                    Dictionary<string, string> eventValue = new Dictionary<string, string>();
                    eventValue.Add("af_d1", 1.ToString());
                    AppsFlyer.trackRichEvent(eventKey, eventValue);
                }
                else if (day == 2)
                {
                    string eventKey = "af_d2";
                    Dictionary<string, string> eventValue = new Dictionary<string, string>();
                    eventValue.Add("af_d2", 1.ToString());
                    AppsFlyer.trackRichEvent(eventKey, eventValue);
                }
                else if (day == 3)
                {
                    string eventKey = "af_d3";
                    Dictionary<string, string> eventValue = new Dictionary<string, string>();
                    eventValue.Add("af_d3", 1.ToString());
                    AppsFlyer.trackRichEvent(eventKey, eventValue);
                }
            }
            APPageManager.Change("LevelPage", null);
        }
        StartCoroutine(StopActiveIndicator());
    }

    private void OnRegister(string key, string title, string description, DateTime time)
    {
        Alarm.Register("ALARM_" + key, title, description, time, true);
    }

    private void OnUnregister()
    {
        Alarm.AllUnregister();
    }

    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            if (APLNManager.IsEnabled)
            {
                APLNManager.RegisterInOrder();
            }
        }
        else
        {
            APLNManager.Unregister();
        }
    }

    void OnApplicationQuit()
    {
        FirebaseMessaging.TokenReceived -= OnFIRTokenReceived;
        Firebase.FirebaseApp.DefaultInstance.Dispose();
    }

    static void OnFIRTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        PriveLio.Diagnostics.Debugger.Log("devicetoken received");
        DWATTHelper.logEvent("devicetoken", token.Token);
    }

    /// <summary>
    /// Fires on every coin change that leaves fewer than 100 coins, not just the first crossing,
    /// and logs the one-based level, so index 4 logs 5.
    /// </summary>
    void OnMsgItemChange(PriveLio.InventoryItem item, int count)
    {
        if (item.id.Equals("coin") && PriveLio.Wallet.GetItemCount(item.id) < 100)
        {
            DWATTHelper.logEvent("UNDER_100_COINS", DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex + 1);
        }
    }

    /// <summary>
    /// Yielding null puts the indicator stop and the load-time log one frame after Start.
    /// </summary>
    IEnumerator StopActiveIndicator()
    {
        yield return null;
        Handheld.StopActivityIndicator();
        DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "OUT");
    }
}
