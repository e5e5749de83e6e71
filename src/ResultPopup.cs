/*
 * End-of-level result popup. OnWillEnter unpacks the result array, resets the stars and the Play
 * button, and starts either the success or the failure coroutine. Both fill a milestone progress
 * bar toward a ruby reward; the success path also pops the stars and may start the rating chain.
 * isAnimation blocks every button and Escape while a coroutine or coin flight runs. When the bar
 * fills on a fresh clear, Close, Next and the ruby button pay through GetReward before hiding with
 * "close", "next" or "retry".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alpha;
using DG.Tweening;
using BNB;
using PriveLio;
using Data;
using TMPro;

public class ResultPopup : APPopupHandler
{
    /// <summary>
    /// PlayerPrefs key counting claimed milestone rewards; GetReward increments it after each
    /// payout.
    /// </summary>
    private const string REWARD_GET_COUNT = "REWARD_GET_COUNT";

    [SerializeField] private GameObject success;
    [SerializeField] private GameObject fail;
    [SerializeField] private GameObject[] stars;
    [SerializeField] private GameObject[] starParticles;
    [SerializeField] private GameObject alreadyClear;
    [SerializeField] private Image rewardProgress;
    [SerializeField] private TextMeshProUGUI levelInfo;
    [SerializeField] private TextMeshProUGUI coinText;
    [SerializeField] private GameObject itemShine;
    [SerializeField] private Transform coinEndPos;
    [SerializeField] private GameObject btnVideo;
    [SerializeField] private Transform videoRewardStartPos;
    [SerializeField] private GameObject btnPlay;
    [SerializeField] private Image btnPlayBg;
    [SerializeField] private Image btnPlayIcon;
    [SerializeField] private Image successText;
    [SerializeField] private TextMeshProUGUI rewardCountText;
    [SerializeField] private TextMeshProUGUI rubyCount;

    /// <summary>
    /// Set by the coroutines and coin flights; every input handler returns early while it is true.
    /// </summary>
    private bool isAnimation;
    /// <summary>
    /// True only after the success animation fills the bar to 1 on a level not already cleared.
    /// </summary>
    private bool canReward;
    /// <summary>
    /// Coins paid by GetReward, taken from the open parameter; the coroutines compute their own
    /// local value only for the ruby label.
    /// </summary>
    private int reward;
    private bool isClear;
    private bool isAlreadyClear;

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    public override void OnWillEnter(object param)
    {
        isAnimation = false;

        // Expected layout: [0] star count (int), [1] cleared (bool), [2] level number (int), [3]
        // already cleared (bool), [4] reward (int).
        object[] objs = param as object[];
        int starCount = (int)objs[0];
        isClear = (bool)objs[1];
        int levelCount = (int)objs[2];
        isAlreadyClear = (bool)objs[3];
        reward = (int)objs[4];

        levelInfo.text = string.Format("LEVEL - {0}", levelCount);

        btnPlay.SetActive(false);
        // The Play button starts hidden and fully transparent; each coroutine enables it and fades
        // it in at the end.
        btnPlayBg.color = btnPlayIcon.color = new Color(1f, 1f, 1f, 0);
        canReward = false;

        // starParticles is indexed in the same loop, so it needs at least as many entries as
        // stars.
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].transform.localScale = Vector3.zero;
            starParticles[i].SetActive(false);
        }

        if (isClear)
        {
            APSound.Play("clear");

            success.SetActive(true);
            fail.SetActive(false);

            string[] listName = new string[] { "text_awsome", "text_cool", "text_perfect", "text_super" };
            successText.sprite = SpriteManager.Instance.GetSprite(listName[Random.Range(0, listName.Length)]);
            successText.SetNativeSize();

            StartCoroutine(CoSuccessAnimation(starCount));
        }
        else
        {
            APSound.Play("fail");

            success.SetActive(false);
            fail.SetActive(true);

            StartCoroutine(CoFailAnimation());
        }

        // Reflects ad availability at opening; OnClickVideo re-checks it after a watched ad.
        btnVideo.SetActive(Context.AdManager.IsPossibleToShowVideo());

        coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));

        alreadyClear.SetActive(isAlreadyClear);
    }

    public override void OnWillLeave()
    {
        // The "clear" interstitial placement is used whatever the outcome, including failure.
        if (Context.AdManager.IsPossibleToShowInterstitial("clear", false))
        {
            Context.AdManager.ShowInterstitial("clear", false, null);
        }
    }

    void ShowRatePopup()
    {
        // "yes" from HavingFunPopup opens RatePopup and "no" opens FeedbackPopup. A "yes" from
        // either of those opens ThankyouPopup, and any other result ends the chain.
        APPopupManager.Show("HavingFunPopup", APPageManager.CurrentPage, (p) =>
        {
            if (p != null)
            {
                string r = p as string;

                if (r.Equals("yes"))
                {
                    APPopupManager.Show("RatePopup", APPageManager.CurrentPage, (p1) =>
                    {
                        if (p1 != null)
                        {
                            string r1 = p1 as string;

                            if (r1.Equals("yes"))
                            {
                                APPopupManager.Show("ThankyouPopup", APPageManager.CurrentPage);
                            }
                        }
                    });
                }
                else if (r.Equals("no"))
                {
                    APPopupManager.Show("FeedbackPopup", APPageManager.CurrentPage, (p2) =>
                    {
                        if (p2 != null)
                        {
                            string r1 = p2 as string;

                            if (r1.Equals("yes"))
                            {
                                APPopupManager.Show("ThankyouPopup", APPageManager.CurrentPage);
                            }
                        }
                    });
                }
            }
        });
    }

    IEnumerator CoSuccessAnimation(int starCount)
    {
        isAnimation = true;

        int rewardGetCount = PlayerPrefs.GetInt(REWARD_GET_COUNT, 0);
        int totalCount = 0;
        int beforeTotalCount = 0;
        int levelCount = 0;

        // Milestone blocks are levels 1 to 5, 6 to 10, then blocks of 15. At index 26:
        // (26-11)/15+2 = 3, so beforeTotalCount = 25 and totalCount = 40, giving the label "1/15".
        // At index 10 the second branch gives 5 and 10, giving "5/5".
        if (DataContainer<Root>.Data.gameData.record.currentLevelIndex < 6)
        {
            levelCount = 5;
            beforeTotalCount = 0;
            totalCount = 5;
        }
        else if (DataContainer<Root>.Data.gameData.record.currentLevelIndex < 11)
        {
            levelCount = 5;
            beforeTotalCount = 5;
            totalCount = 10;
        }
        else
        {
            rewardGetCount = (DataContainer<Root>.Data.gameData.record.currentLevelIndex - 11) / 15 + 2;
            levelCount = 15;
            beforeTotalCount = 10 + (rewardGetCount - 2) * 15;
            totalCount = 10 + (rewardGetCount - 1) * 15;
        }

        int reward = 0;

        // Past the last configured level the reward falls back to 50. Otherwise it is the reward
        // of the level that closes this block (index totalCount - 1).
        if (totalCount >= DataContainer<Root>.Data.pack.levels.Count)
            reward = 50;
        else
            reward = DataContainer<Root>.Data.pack.levels[totalCount - 1].reward;

        rubyCount.text = string.Format("x{0}", reward);
        rewardCountText.text = string.Format("{0}/{1}", DataContainer<Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount, levelCount);

        // Starts one step below the label value so the bar visibly grows by one level; at index 10
        // it goes from 4/5 to 5/5. An already-cleared level starts at the end value, so nothing
        // animates.
        float startAmount = (float)(DataContainer<Root>.Data.gameData.record.currentLevelIndex - 1 - beforeTotalCount) / levelCount;

        if (isAlreadyClear)
        {
            startAmount = (float)(DataContainer<Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount) / levelCount;
        }

        rewardProgress.fillAmount = startAmount;
        itemShine.SetActive(false);

        yield return new WaitForSeconds(0.7f);

        // Each star scales to 1.2 for 0.1 s and settles back, taking 0.25 s per star. starCount
        // must not exceed stars.Length.
        for (int i = 0; i < starCount; i++)
        {
            APSound.Play("star");

            stars[i].transform.DOScale(Vector3.one * 1.2f, 0.1f);
            starParticles[i].SetActive(true);
            yield return new WaitForSeconds(0.1f);
            stars[i].transform.DOScale(Vector3.one, 0.1f);
            yield return new WaitForSeconds(0.15f);
        }

        // The rating chain is offered once at index 10, and once at 69 unless RATE_THANKYOU
        // exists. Save runs immediately so the flag persists even if the game closes before any
        // later save.
        if (DataContainer<Root>.Data.gameData.record.currentLevelIndex == 10 && !PlayerPrefs.HasKey("RATE_10"))
        {
            PlayerPrefs.SetInt("RATE_10", 1);
            PlayerPrefs.Save();

            ShowRatePopup();
        }
        else if (DataContainer<Root>.Data.gameData.record.currentLevelIndex == 69 && !PlayerPrefs.HasKey("RATE_69") && !PlayerPrefs.HasKey("RATE_THANKYOU"))
        {
            PlayerPrefs.SetInt("RATE_69", 1);
            PlayerPrefs.Save();
            
            ShowRatePopup();
        }

        yield return new WaitForSeconds(0.1f);

        float endAmount = (float)(DataContainer<Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount) / levelCount;

        // Grows by Time.deltaTime each frame, about one full bar per second, and stops at
        // endAmount or 1, whichever comes first. It can overshoot endAmount by one frame's step.
        while (rewardProgress.fillAmount < endAmount && rewardProgress.fillAmount < 1f)
        {
            rewardProgress.fillAmount += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.1f);

        // A full bar on a fresh clear arms the reward: index 10 ends at 5/5 = 1, while index 26
        // ends at 1/15 and does not.
        canReward = rewardProgress.fillAmount >= 1f && !isAlreadyClear;
        itemShine.SetActive(canReward);

        yield return new WaitForSeconds(0.1f);

        btnPlay.SetActive(true);
        btnPlayBg.DOColor(Color.white, 0.5f);
        btnPlayIcon.DOColor(Color.white, 0.5f);

        isAnimation = false;
    }

    IEnumerator CoFailAnimation()
    {
        isAnimation = true;

        int rewardGetCount = PlayerPrefs.GetInt(REWARD_GET_COUNT, 0);
        int totalCount = 0;
        int beforeTotalCount = 0;
        int levelCount = 0;

        // Thresholds are one lower than in the success path, and the bar is set straight to the
        // current value without animation. At index 10 the third branch applies: (10-10)/15+2 = 2,
        // so beforeTotalCount is 10 and the label reads "0/15".
        if (DataContainer<Root>.Data.gameData.record.currentLevelIndex < 5)
        {
            levelCount = 5;
            beforeTotalCount = 0;
            totalCount = 5;
        }
        else if (DataContainer<Root>.Data.gameData.record.currentLevelIndex < 10)
        {
            levelCount = 5;
            beforeTotalCount = 5;
            totalCount = 10;
        }
        else
        {
            rewardGetCount = (DataContainer<Root>.Data.gameData.record.currentLevelIndex - 10) / 15 + 2;
            levelCount = 15;
            beforeTotalCount = 10 + (rewardGetCount - 2) * 15;
            totalCount = 10 + (rewardGetCount - 1) * 15;
        }

        int reward = 0;

        if (totalCount >= DataContainer<Root>.Data.pack.levels.Count)
            reward = 50;
        else
            reward = DataContainer<Root>.Data.pack.levels[totalCount - 1].reward;

        rubyCount.text = string.Format("x{0}", reward);
        rewardCountText.text = string.Format("{0}/{1}", DataContainer<Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount, levelCount);
        
        float startAmount = (float)(DataContainer<Root>.Data.gameData.record.currentLevelIndex - beforeTotalCount) / levelCount;

        // canReward is never set on this path, so Next hides with "retry" without paying.
        rewardProgress.fillAmount = startAmount;
        itemShine.SetActive(false);

        yield return new WaitForSeconds(0.7f);

        btnPlay.SetActive(true);
        btnPlayBg.DOColor(Color.white, 0.5f);
        btnPlayIcon.DOColor(Color.white, 0.5f);

        isAnimation = false;
    }

    public void OnClickClose()
    {
        if (isAnimation)
            return;

        APSound.Play("btn");

        // When armed, closing pays first; GetReward then hides with the same "close" result once
        // the coin flight ends.
        if (canReward)
        {
            GetReward("close");
        }
        else
        {
            Hide("close");
        }
    }

    void OnEscape()
    {
        if (this.IsPlayingAnimation)
            return;

        if (APPopupManager.CurrentPopup != this)
            return;

        if (isAnimation)
            return;

        if (canReward)
        {
            GetReward("close");
        }
        else
        {
            Hide("close");
        }
    }

    public void OnClickNext()
    {
        if (isAnimation)
            return;

        APSound.Play("btn");

        // The result tells the opener what to do: "next" after a clear, "retry" after a failure,
        // whether or not a reward is paid first.
        if (this.canReward)
        {
            if (this.isClear)
                GetReward("next");
            else
                GetReward("retry");
        }
        else
        {
            if (this.isClear)
                Hide("next");
            else
                Hide("retry");
        }
    }

    public void OnClickRuby()
    {
        if (isAnimation)
            return;

        if (!canReward)
            return;

        APSound.Play("btn");
        // Always reports "next"; the button only works when canReward is set, which only the
        // success path does.
        GetReward("next");
    }

    public void OnClickVideo()
    {
        if (isAnimation)
            return;

        APSound.Play("btn");

        // Only a completed ad grants coins. The button is then re-checked because another video
        // may not be ready.
        Context.AdManager.ShowVideo("rewardad", (result) =>
        {
            if (result)
            {
                GetVideoReward();
                btnVideo.SetActive(Context.AdManager.IsPossibleToShowVideo());
            }
        }, 0);
    }

    void GetVideoReward()
    {
        isAnimation = true;

        APSound.Play("reward");
        // A fixed 10 coins is credited and saved before the flight starts; the label updates only
        // when the pooled ruby arrives.
        Wallet.Gain("coin", 10, "VideoReward");
        Wallet.Save();

        RubyItem ruby = ObjectPoolManager.Instance.GetObject<RubyItem>("RubyItem");
        ruby.StartMove(videoRewardStartPos.position, coinEndPos.position, () =>
        {
            coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));

            isAnimation = false;
        });
    }

    void GetReward(string closeParam)
    {
        isAnimation = true;

        APSound.Play("reward");
        // Credited and saved at once. The counter, the label and Hide wait for the flight
        // callback, and isAnimation blocks input until then.
        Wallet.Gain("coin", reward, "ClearReward");
        Wallet.Save();

        RubyItem ruby = ObjectPoolManager.Instance.GetObject<RubyItem>("RubyItem");
        ruby.StartMove(itemShine.transform.position, coinEndPos.position, () =>
        {
            int rewardGetCount = PlayerPrefs.GetInt(REWARD_GET_COUNT, 0);
            rewardGetCount++;
            PlayerPrefs.SetInt(REWARD_GET_COUNT, rewardGetCount);
            PlayerPrefs.Save();

            coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
            
            isAnimation = false;

            Hide(closeParam);
        });
    }
}
