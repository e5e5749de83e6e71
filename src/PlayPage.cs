/*
 * Play screen that runs one level at a time through GameManager and keeps the HUD in sync.
 * Entering the page subscribes to GameManager's ball-count, result and coin events, releases and
 * re-inits GameManager with the level passed in, and opens an analytics stage. Leaving does the
 * reverse. A failed level offers revival before the result popup, and a cleared level saves
 * progress and stars. The result popup's answer then moves to the next level, closes to the level
 * list, or replays. The stageLog flag pairs each analytics stage start with exactly one end across
 * restarts, resets and leaving.
 */
using System.Collections.Generic;
using UnityEngine;
using Alpha;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using DG.Tweening;

public class PlayPage : APPageHandler
{
    [SerializeField] CanvasScaler canvasScaler;
    [SerializeField] TextMeshPro ballText;
    [SerializeField] TextMeshProUGUI levelInfo;
    [SerializeField] TextMeshProUGUI coinText;
    [SerializeField] Image btnColorThemeIcon;    

    /// <summary>
    /// Level being played; it is replaced when the player chooses "next".
    /// </summary>
    private Data.LevelData    currentLevelData;
    /// <summary>
    /// True while an analytics stage is open.
    /// </summary>
    private bool                stageLog;
    
    void Awake()
    {        
        // Remove-then-add leaves a single registration if Awake runs more than once on this
        // handler.
        ColorThemeHandler.RemoveController(ChangeColorTheme);
        ColorThemeHandler.AddController(ChangeColorTheme);
    }

    void ChangeColorTheme(COLORTHEME colortheme)
    {
        if (colortheme == COLORTHEME.DAY)
        {
            ballText.color = new Color(107f / 255f, 66f / 255f, 38f / 255f);
            btnColorThemeIcon.sprite = Singleton<BNB.SpriteManager>.Instance.GetSprite("icon_night");
            btnColorThemeIcon.SetNativeSize();
            PageCamera.backgroundColor = new Color(247f / 255f, 228f / 255f, 197f / 255f);
        }
        else
        {
            ballText.color = Color.white;
            btnColorThemeIcon.sprite = Singleton<BNB.SpriteManager>.Instance.GetSprite("icon_day");
            btnColorThemeIcon.SetNativeSize();
            PageCamera.backgroundColor = new Color(37f / 255f, 29f / 255f, 24f / 255f);
        }
    }

    /// <summary>
    /// The Escape key, the Android back button in Unity, routes into OnEscape.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    /// <summary>
    /// param must be a Data.LevelData, and its zero-based index is shown one-based. Release comes
    /// before Init so the previous level's state is cleared first.
    /// </summary>
    public override void OnWillEnter(object param)
    {
        ChangeColorTheme(ColorThemeHandler.GetColorTheme());

        coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));

        Singleton<GameManager>.Instance.OnUpdateBallCount += UpdateBallCount;
        Singleton<GameManager>.Instance.OnGameResult += OnGameResult;
        Singleton<GameManager>.Instance.OnUpdateCoin += OnUpdateCoin;

        currentLevelData = param as Data.LevelData;
        UpdateLevelInfo(currentLevelData.index + 1);

        Singleton<GameManager>.Instance.Release();
        StartStageEvent(currentLevelData);
        Singleton<GameManager>.Instance.Init(currentLevelData);
    }
    
    /// <summary>
    /// Closes any open stage as a failure with 0 stars, then unsubscribes before releasing
    /// GameManager.
    /// </summary>
    public override void OnWillLeave()
    {
        EndStageEvent(false, 0);
        Singleton<GameManager>.Instance.OnUpdateBallCount -= UpdateBallCount;
        Singleton<GameManager>.Instance.OnGameResult -= OnGameResult;
        Singleton<GameManager>.Instance.OnUpdateCoin -= OnUpdateCoin;
        Singleton<GameManager>.Instance.Release();
    }
    
    private void OnGameResult(bool isClear, int starCount)
    {
        if (isClear)
        {
            ShowResultPopup(isClear, starCount);
        }
        else
        {
            // Failure path: a "no" answer shows the result popup, and any other answer revives the
            // level. The coin label is refreshed afterward because a revival can change the
            // wallet.
            APPopupManager.Show("RevivalPopup", this, new System.Action<object>((object p) => 
            {
                string result = p as string;

                if (result.Equals("no"))
                {
                    ShowResultPopup(isClear, starCount);
                }
                else
                {
                    // The PlayerPrefs key means only the first revival ever is stored and logged,
                    // with its one-based level.
                    if (!PlayerPrefs.HasKey("FIRST_REVIVAL_LEVEL"))
                    {
                        PlayerPrefs.SetInt("FIRST_REVIVAL_LEVEL", currentLevelData.index + 1);
                        PlayerPrefs.Save();
                        
                        DWATTHelper.logEvent("FIRST_REVIVAL_LEVEL", currentLevelData.index + 1);
                    }
                    
                    Singleton<GameManager>.Instance.Revival();
                }

                coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));
            }));
        }           
    }
    
    /// <summary>
    /// Does nothing if a stage is already open. The name is zero-padded to two digits, for example
    /// index 4 gives "Level_05" and index 99 gives "Level_100".
    /// </summary>
    private void StartStageEvent(Data.LevelData level)
    {
        if (this.stageLog)
        {
            return;
        }

        this.stageLog = true;

        string formattedIndex = string.Format("Level_{0:D2}", level.index + 1);

        DWATTHelper.startStageEvent(formattedIndex);
    }
    
    /// <summary>
    /// Does nothing when no stage is open, so repeated end calls log once.
    /// </summary>
    private void EndStageEvent(bool state, int starCount)
    {
        if (!this.stageLog)
        {
            return;
        }
        
        this.stageLog = false;

        DWATTHelper.endStageEvent(state, starCount);
    }
    
    private void OnUpdateCoin()
    {
        coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));
    }
    
    /// <summary>
    /// nextIndex is the zero-based index of the next level. preIsClearState is read before the
    /// record is updated, so the popup can tell a first clear from a repeat clear.
    /// </summary>
    private void ShowResultPopup(bool isClear, int starCount)
    {
        int nextIndex = currentLevelData.index + 1;
        bool preIsClearState = currentLevelData.record.isClear;
        
        if (isClear)
        {
            // These one-based level 1 and 69 events fire only on a first clear.
            if (currentLevelData.index + 1 == 1 && !currentLevelData.record.isClear)
            {
                AppsFlyer.trackRichEvent("af_level1_clear", new Dictionary<string, string>(){{"af_level1_clear", "1"}});
            }
            else if (currentLevelData.index + 1 == 69 && !currentLevelData.record.isClear)
            {
                AppsFlyer.trackRichEvent("af_level69_clear", new Dictionary<string, string>(){{"af_level69_clear", "1"}});
            }
            
            // Progress only moves forward; replaying an earlier level never lowers
            // currentLevelIndex.
            if (DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < nextIndex)
            {
                DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex = nextIndex;
            }
            
            currentLevelData.record.isClear = isClear;

            // Only a better star count is stored.
            if (currentLevelData.record.starCount < starCount)
            {
                currentLevelData.record.starCount = starCount;                
            }

            currentLevelData.SaveContext();
            DataContainer<Data.Root>.Data.gameData.SaveContext();

            // Clamp to the last level. For example, with 50 levels, clearing index 49 gives
            // nextIndex 50, which becomes 49, so "next" replays the final level.
            if (nextIndex >= DataContainer<Data.Root>.Data.pack.levels.Count)
            {
                nextIndex = DataContainer<Data.Root>.Data.pack.levels.Count - 1;
            }
        }

        EndStageEvent(isClear, starCount);

        // Popup arguments in order: stars, cleared flag, one-based level, previous clear state,
        // reward.
        object[] obs = new object[] { starCount, isClear, currentLevelData.index + 1, preIsClearState, currentLevelData.reward};
        APPopupManager.Show("ResultPopup", this, obs, new System.Action<object>((object p) =>
        {
            coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));

            string result = p as string;
            // "next" switches levels before the restart below, "close" leaves for LevelPage, and
            // any other or empty answer replays the current level.
            if (!string.IsNullOrEmpty(result))
            {
                if (result.Equals("next"))
                {
                    currentLevelData = DataContainer<Data.Root>.Data.pack.levels[nextIndex];
                }
                else if (result.Equals("close"))
                {
                    APPageManager.Change("LevelPage");

                    return;
                }
            }

            UpdateLevelInfo(currentLevelData.index + 1);
            Singleton<GameManager>.Instance.Release();
            StartStageEvent(currentLevelData);
            Singleton<GameManager>.Instance.Init(currentLevelData);
        }));
    }

    /// <summary>
    /// For example, count 12 with bonus 3 shows "x12+3", and bonus 0 shows "x12".
    /// </summary>
    private void UpdateBallCount(int count, int bonusCount)
    {
        if(bonusCount > 0)
        {
            ballText.text = string.Format("x{0}+{1}", count, bonusCount);
        }
        else
        {
            ballText.text = string.Format("x{0}", count);
        }
    }

    private void UpdateLevelInfo(int levelIndex)
    {        
        levelInfo.text = string.Format("LEVEL-{0}", levelIndex);
    }

    public void OnClickStopAllBall()
    {
        APSound.Play("btn");
        Singleton<GameManager>.Instance.StopAllBall();
    }
    
    /// <summary>
    /// Ignored during the tutorial or while GameManager is not READY, for example while balls are
    /// in flight.
    /// </summary>
    public void OnClickPuase()
    {
        if (Singleton<GameManager>.Instance.tutorialHandler.IsTutorial)
        {
            return;
        }

        if (Singleton<GameManager>.Instance.State != GameManager.GAMESTATE.READY)
        {
            return;
        }

        APSound.Play("btn");
        APPopupManager.Show("PlaySettingPopup", this, new System.Action<object>((object p) =>
        {
            if (p != null)
            {
                if (p.Equals("home"))
                {
                    APPopupManager.Show("QuitPopup", this, "play");
                }
                else if (p.Equals("help"))
                {
                    APPopupManager.Show("HowToPlayPopup", this);
                }
                else if (p.Equals("reset"))
                {
                    // Reset counts as a failed stage, closes it, then reopens it for the restarted
                    // level.
                    EndStageEvent(false, 0);
                    Singleton<GameManager>.Instance.Release();
                    StartStageEvent(currentLevelData);
                    Singleton<GameManager>.Instance.Init(currentLevelData);
                }
            }
        }));
    }

    /// <summary>
    /// Toggles DAY and NIGHT under the same tutorial and READY guards as the other buttons.
    /// </summary>
    public void OnClickColorTheme()
    {
        if (Singleton<GameManager>.Instance.tutorialHandler.IsTutorial)
        {
            return;
        }

        if (Singleton<GameManager>.Instance.State != GameManager.GAMESTATE.READY)
        {
            return;
        }

        APSound.Play("btn");

        if (ColorThemeHandler.GetColorTheme() == COLORTHEME.DAY)
        {
            ColorThemeHandler.ChangeColorTheme(COLORTHEME.NIGHT);
        }
        else
        {
            ColorThemeHandler.ChangeColorTheme(COLORTHEME.DAY);
        }
    }

    /// <summary>
    /// The coin label is refreshed when the store popup returns, since purchases may have changed
    /// the wallet.
    /// </summary>
    public void OnClickStore()
    {
        if (Singleton<GameManager>.Instance.tutorialHandler.IsTutorial)
        {
            return;
        }
        if (Singleton<GameManager>.Instance.State != GameManager.GAMESTATE.READY)
        {
            return;
        }

        APSound.Play("btn");

        APPopupManager.Show("StorePopup", this, new System.Action<object>((object p) =>
        {
            coinText.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("coin"));
        }));
    }


    public void OnClickCheat()
    {
    }

    /// <summary>
    /// Ignored during page transitions, while any popup is open, or when not READY. In the tutorial
    /// the key is passed to the tutorial handler; otherwise it opens the same settings popup as the
    /// pause button, with the same choices.
    /// </summary>
    void OnEscape()
    {
        if (APPageManager.IsPlayingTransition)
        {
            return;
        }

        if (APPopupManager.CurrentPopup != null)
        {
            return;
        }

        if (Singleton<GameManager>.Instance.State != GameManager.GAMESTATE.READY)
        {
            return;
        }

        if (Singleton<GameManager>.Instance.tutorialHandler.IsTutorial)
        {
            Singleton<GameManager>.Instance.tutorialHandler.OnEscape();
        }
        else
        {
            APPopupManager.Show("PlaySettingPopup", this, new System.Action<object>((object p) =>
            {
                if (p != null)
                {
                    if (p.Equals("home"))
                    {
                        APPopupManager.Show("QuitPopup", this, "play");
                    }
                    else if (p.Equals("help"))
                    {
                        APPopupManager.Show("HowToPlayPopup", this);
                    }
                    else if (p.Equals("reset"))
                    {
                        EndStageEvent(false, 0);
                        Singleton<GameManager>.Instance.Release();
                        StartStageEvent(currentLevelData);
                        Singleton<GameManager>.Instance.Init(currentLevelData);
                    }
                }
            }));
        }
    }
}
