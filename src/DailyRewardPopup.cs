/*
 * Shows a seven-day login reward track, marks the slot that is due today, and grants its coins
 * once. The grant can come from claim, close, escape or a watched rewarded video, and the video
 * doubles both the coins and the flying-coin effects. OnWillEnter reads the stored claim count to
 * pick today's slot. GetReward credits the wallet, stores the new count and today's date, then
 * starts CoRubyAnimation, which hides the popup when it finishes. Every claim path shares the
 * isGet flag, so only one grant happens per showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Alpha;

public class DailyRewardPopup : APPopupHandler
{
    [SerializeField] TextMeshProUGUI coinText;
    [SerializeField] Transform coinIcon;
    [SerializeField] TextMeshProUGUI[] days;
    [SerializeField] TextMeshProUGUI[] counts;
    [SerializeField] GameObject[] checks;
    [SerializeField] Transform[] dayObjects;
    [SerializeField] GameObject[] shines;
    [SerializeField] GameObject btnVideo;

    int rewardDay = 0;

    /// <summary>
    /// Coin amounts per day. rewards.Length drives the setup loop, so each serialized array must
    /// hold at least this many entries.
    /// </summary>
    int[] rewards = new int[] { 5, 10, 15, 20, 25, 30, 45 };
    string[] day = new string[] { "Day 1", "Day 2", "Day 3", "Day 4", "Day 5", "Day 6", "Day 7" };

    const string GET_DAY = "REWARD_GET_DAY";
    /// <summary>
    /// Holds the last claimed day number: 0 before any claim, 1 to 7 after.
    /// </summary>
    const string REWARD_GET_COUNT = "REARD_GET_COUNT";
    /// <summary>
    /// Latch set by every claim path before granting. It is cleared only on entry or when the video
    /// fails.
    /// </summary>
    bool isGet = false;
    bool isShowedVideo = false;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) OnEscape();
    }
    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");

        isGet = false;
        isShowedVideo = false;

        coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));
        for (int i=0;i<rewards.Length;i++)
        {
            days[i].text = day[i];
            counts[i].text = string.Format("{0}", rewards[i]);
            checks[i].SetActive(false);
            dayObjects[i].localScale = Vector3.one;
            shines[i].SetActive(false);
        }

        // A stored 3 gives rewardDay 4: slots 1 to 3 get checks, slot 4 reads "Today" and pays
        // rewards[3] = 20. A stored 7 wraps to 1. The count advances per claim, not per calendar
        // day.
        rewardDay = PlayerPrefs.GetInt(REWARD_GET_COUNT, 0);
        if (rewardDay >= 7) rewardDay = 1;
        else rewardDay++;

        for (int i = 0; i < rewardDay; i++)
        {
            if (i == rewardDay - 1)
            {
                days[i].text = "Today";
                dayObjects[i].localScale = Vector3.one * 1.1f;
                shines[i].SetActive(true);
            }
            else
            {
                checks[i].SetActive(true);
            }
        }

        btnVideo.SetActive(PriveLio.Context.AdManager.IsPossibleToShowVideo());
    }

    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    void GetReward()
    {
        // rewardDay is 1-based, hence the -1. With the video, day 7 pays 45 * 2 = 90 under the
        // "daily_video" source.
        int gold = rewards[rewardDay - 1];
        string place = "DailyReward";

        if (isShowedVideo)
        {
            gold *= 2;
            place = "daily_video";
        }

        PriveLio.Wallet.Gain("coin", gold, place);
        PriveLio.Wallet.Save();

        PlayerPrefs.SetInt(REWARD_GET_COUNT, rewardDay);
        // Stored as midnight so that IsGetDailyReward compares whole calendar days.
        string date = System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00");
        PlayerPrefs.SetString(GET_DAY, date);
        PlayerPrefs.Save();

        StartCoroutine(CoRubyAnimation());
    }

    IEnumerator CoRubyAnimation()
    {
        int prefabCount = 1;
        if (isShowedVideo)
        {
            prefabCount *= 2;
        }

        // Spawns effects from today's slot to the coin icon, 0.1 s apart. Each arrival refreshes
        // the label, which already shows the credited total because the wallet was updated before
        // the coroutine began.
        for (int i = 0; i < prefabCount; i++)
        {
            var ri = Singleton<ObjectPoolManager>.Instance.GetObject<RubyItem>("RubyItem");
            ri.StartMove(checks[rewardDay - 1].transform.position, coinIcon.position, () =>
            {
                coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));
            });

            yield return new WaitForSeconds(0.1f);
        }

        // Waits for the last effect to land before closing.
        yield return new WaitForSeconds(1.3f);

        Hide();
    }

    public static bool IsGetDailyReward()
    {
        string date = PlayerPrefs.GetString(GET_DAY, string.Empty);
        // An empty stored value means no claim has ever been made, so the reward is due.
        if (string.IsNullOrEmpty(date)) return true;

        var prevdate = System.DateTime.Parse(date);
        string curdatestring = System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00");

        var curdate = System.DateTime.Parse(curdatestring);

        var deltatime = curdate - prevdate;

        // Both values are midnights, so Days counts calendar days. A claim yesterday gives 1 and
        // returns true, and the same day gives 0. A clock set back gives a negative span and
        // returns false.
        if (deltatime.Days > 0) return true;

        return false;
    }

    public void OnClickVideo()
    {
        if (isGet) return;

        isGet = true;
        APSound.Play("btn");

        // isGet stays set while the ad runs so no other path can claim meanwhile. A failed video
        // clears it so the player can still claim normally.
        PriveLio.Context.AdManager.ShowVideo("rewardad", (result) =>
        {
            if (result)
            {
                isShowedVideo = true;
                btnVideo.SetActive(false);

                GetReward();
            }
            else
            {
                isGet = false;
            }
        });
    }

    public void OnClickClaim()
    {
        if (isGet) return;

        isGet = true;
        APSound.Play("btn");
        GetReward();
    }

    /// <summary>
    /// Closing also grants the base reward rather than dismissing the popup without one.
    /// </summary>
    public void OnClickClose()
    {
        if (isGet) return;

        isGet = true;
        APSound.Play("btn");
        GetReward();
    }

    void OnEscape()
    {
        // Escape is ignored during popup transitions and when another popup is on top.
        if (IsPlayingAnimation) return;

        if (APPopupManager.CurrentPopup != this) return;
        if (isGet) return;

        isGet = true;
        GetReward();
    }
}
