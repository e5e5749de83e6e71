using System;
using System.Linq;
using Alpha;
using PriveLio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start: loading and consent, Director, the level page and its start-up popups.</summary>
public class StartTests : GameTest
{
    private static LevelPage Page => (LevelPage)APPageManager.CurrentPage;

    private static string Popups => string.Join(",", APPopupManager.Popups.Select(p => p.name));

    /// <summary>A later run whose first run was <paramref name="days"/> days ago.</summary>
    private string RunDaysAfterFirst(int days)
    {
        PlayerPrefs.SetString("first_run_time", DateTime.UtcNow.AddDays(-days).ToString());
        return Load("play");
    }

    /// <summary>The theme follows the date, the EU waits for GDPR consent, then play loads while both bars fill.</summary>
    [Fact]
    public void LoadingWaitsForConsentThenLoadsPlay()
    {
        ThemeController.SetTheme(THEME.XMAS);
        Environment.SetEnvironmentVariable("GAME_IS_EU", "1");
        string text = Load("loading", 2f) + Run("screen");
        Assert.Equal(THEME.NORMAL, ThemeController.CurrentTheme);
        Assert.Contains("textA: Step 1/2", text);
        Assert.Contains("page: none", text);
        Image[] bars = { Host.Find("loadingBar").GetComponent<Image>(), Host.Find("circleBar").GetComponent<Image>() };
        text = Run("tap GDPR.OnClickContinue", "tap GDPR.OnClickContinue", "wait 2", "screen");
        Assert.Contains("page: PlayPage", text);
        Assert.True(bars[0].fillAmount > 0f);
        Assert.Equal(bars[0].fillAmount, bars[1].fillAmount);
    }

    /// <summary>Korea: the terms dialog comes first and play loads only after the agreement.</summary>
    [Fact]
    public void KoreaWaitsForTerms()
    {
        Environment.SetEnvironmentVariable("GAME_IS_KR", "1");
        string text = Load("loading", 2f);
        Assert.Contains("TERMS: please agree", text);
        Assert.Null(APPageManager.CurrentPage);
        text = Run("tap TERMS.OnClickAgree", "wait 2", "screen");
        Assert.True(TERMS.IsTermsAgree());
        Assert.Contains("page: PlayPage", text);
    }

    /// <summary>Consent given in an earlier run: no GDPR screen, play loads at once.</summary>
    [Fact]
    public void AgreedConsentIsNotAskedAgain()
    {
        Environment.SetEnvironmentVariable("GAME_IS_EU", "1");
        Platform.IsGDPRAgreed = true;
        string text = Load("loading", 2f) + Run("screen");
        Assert.Null(Host.Find("GDPR(Clone)"));
        Assert.Contains("page: PlayPage", text);
    }

    /// <summary>Close opens each step's explanation, the links open their pages, Continue twice agrees and closes; a later Show opens the screen again.</summary>
    [Fact]
    public void GdprScreenButtons()
    {
        Environment.SetEnvironmentVariable("GAME_IS_EU", "1");
        Load("loading");
        string text = Run("tap GDPR.OnClickClose", "screen", "tap GDPR.OnClickPopupClose", "tap GDPR.OnClickTermOfService",
            "tap GDPR.OnClickPrivacyPolicy", "tap GDPR.OnClickAdPartner", "tap GDPR.OnClickLearnMore");
        Assert.Contains("popupA: Why step 1", text);
        Assert.False(Host.Find("popupA").activeSelf);
        Assert.Equal(4, text.Split('\n').Count(l => l.StartsWith("OpenURL: http")));
        Assert.Contains("OpenURL: http://www.privelio.com/privacy-policy/", text);
        text = Run("tap GDPR.OnClickContinue", "tap GDPR.OnClickClose", "screen");
        Assert.Contains("textB: Step 2/2", text);
        Assert.Contains("popupB: Why step 2", text);
        Assert.False(Platform.IsGDPRAgreed);
        Run("tap GDPR.OnClickContinue");
        Assert.True(Platform.IsGDPRAgreed);
        Assert.Null(Host.Find("GDPR(Clone)"));
        GDPR.Show(null);
        Assert.Contains("textA: Step 1/2", Run("screen"));
    }

    /// <summary>The first run plays level 1 and stores its time and version; a later run opens the level page and sends day 1.</summary>
    [Fact]
    public void DirectorFirstAndLaterRun()
    {
        string text = Load("play") + Run("screen");
        Assert.Contains("page: PlayPage", text);
        Assert.Contains("LEVEL-1", text);
        Assert.True(DateTime.UtcNow - DateTime.Parse(PlayerPrefs.GetString("first_run_time", "")) < TimeSpan.FromMinutes(1));
        Assert.Equal("1.0.0", PlayerPrefs.GetString("APP_VERSION", ""));
        Assert.Contains("AllUnregister", Alarm.Events);
        Assert.True(Context.AdManager.IsRunning);
        Assert.Equal(180f, Context.AdManager.SkippedSeconds);
        text = RunDaysAfterFirst(1) + Run("screen");
        Assert.Contains("page: LevelPage", text);
        Assert.Equal(new[] { "af_d1 af_d1=1" }, AppsFlyer.Events);
    }

    /// <summary>The day events go out on days 2 and 3 too, and not on day 0 or after day 3.</summary>
    [Fact]
    public void DayEventsOnlyOnDaysOneToThree()
    {
        Load("play");
        foreach (int day in new[] { 0, 2, 3, 4 })
        {
            RunDaysAfterFirst(day);
        }
        Assert.Equal(new[] { "af_d2 af_d2=1", "af_d3 af_d3=1" }, AppsFlyer.Events);
    }

    /// <summary>A player who bought something gets no ads, not even a ready interstitial, and no first-run interstitial pause.</summary>
    [Fact]
    public void PurchaseStopsAds()
    {
        Context.UncleBill.PayForTests(true);
        Context.UncleBill.AskForBuy("price.RemoveAds", false, null);
        Context.AdManager.Run(1);
        Load("play");
        Context.AdManager.SetInterstitialReadyForTests(true);
        Assert.False(Context.AdManager.IsPossibleToShowInterstitial("clear", false));
        Assert.False(Context.AdManager.IsRunning);
        Assert.Equal(0f, Context.AdManager.SkippedSeconds);
    }

    /// <summary>Pause schedules the notifications when enabled, resume clears them; disabled, pause schedules none.</summary>
    [Fact]
    public void NotificationsFollowPauseAndResume()
    {
        Load("play");
        Run("pause");
        Assert.Equal(new[] { "ALARM_daily" }, Alarm.Pending);
        Run("resume");
        Assert.Empty(Alarm.Pending);
        Assert.Equal("AllUnregister", Alarm.Events.Last());
        APLNManager.IsEnabled = false;
        Run("pause");
        Assert.Empty(Alarm.Pending);
    }

    /// <summary>A coin change that leaves under 100 coins logs the current level; other changes log nothing.</summary>
    [Fact]
    public void CoinsUnderHundredEvent()
    {
        Load("play");
        DWATTHelper.Events.Clear();
        Wallet.Gain("coin", 50, "test");
        Wallet.Gain("coin", 100, "test");
        Wallet.Gain("gem", 1, "test");
        Assert.Equal(new[] { "UNDER_100_COINS 1" }, DWATTHelper.Events);
    }

    /// <summary>Widgets in snake order with locks, stars, arrows, reward icon and the current level's pudding; a locked tap does nothing, an open one plays.</summary>
    [Fact]
    public void LevelSelectPage()
    {
        Load("play");
        var data = DataContainer<Data.Root>.Data;
        data.gameData.record.currentLevelIndex = 6;
        for (int i = 0; i < 6; i++)
        {
            data.pack.levels[i].record.isClear = true;
            data.pack.levels[i].record.starCount = i % 3 + 1;
        }
        Wallet.Gain("coin", 250, "test");
        PlayerPrefs.SetString("REWARD_GET_DAY", DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
        string text = Load("play") + Run("screen");
        Assert.Contains("popups: none", text);
        Assert.Contains("coins: 250", text);
        string[] widgets = text.Split('\n').Where(l => l.Contains("LevelWidget")).Select(l => l.Substring(l.IndexOf(" level ") + 7)).ToArray();
        Assert.Equal(new[] { "1: * 1", "2: * * 2", "3: * * * 3", "4: * 4", "5: * * 5", "10: locked reward", "9: locked", "8: locked", "7: 7", "6: * * * 6" }, widgets);
        string arrows = string.Join(" ", Host.SceneObjects.Select(g => g.GetComponent<LevelWidget>()).Where(w => w != null && w.gameObject.activeInHierarchy)
            .Select(w => Array.FindIndex((GameObject[])Scenes.Get(w, "arrows"), a => a.activeSelf)));
        Assert.Equal("1 1 1 1 2 -1 0 0 0 0", arrows);
        var puddings = Host.SceneObjects.Select(g => g.GetComponent<LevelWidget>()).Where(w => w != null && w.gameObject.activeInHierarchy)
            .ToDictionary(w => ((Data.LevelData)Scenes.Get(w, "levelData")).index + 1, w => (PuddingAnimation)Scenes.Get(w, "puddingAnimation"));
        Assert.Equal((true, false, false), (puddings[7].enabled, puddings[8].enabled, puddings[1].enabled));
        Vector3 scale = puddings[7].transform.localScale;
        Run("wait 0.2");
        Assert.NotEqual(scale, puddings[7].transform.localScale);
        text = Run("tap LevelWidget[11].OnClickLevelWidget", "wait 1.5", "screen");
        Assert.Contains("page: LevelPage", text);
        text = Run("tap LevelWidget[12].OnClickLevelWidget", "wait 1.5", "screen");
        Assert.Contains("page: PlayPage", text);
        Assert.Contains("LEVEL-7", text);
    }

    /// <summary>No holiday gift today, the update notice, then the daily reward, whose coins reach the page's label.</summary>
    [Fact]
    public void StartUpPopupsChain()
    {
        Load("play");
        Environment.SetEnvironmentVariable("GAME_BUNDLE_VERSION", "1.1.0");
        Load("play");
        Assert.False(PlayerPrefs.HasKey("HAPPY_HOLIDAY"));
        Assert.Equal("UpdatePopup", Popups);
        Run("tap UpdatePopup.OnClickOK");
        Assert.Equal("DailyRewardPopup", Popups);
        string text = Run("tap DailyRewardPopup.OnClickClaim", "wait 2", "screen");
        Assert.Contains("popups: none", text);
        Assert.Contains("coins: 5", text);
    }

    /// <summary>The holiday gift pays 100 coins once and marks itself shown.</summary>
    [Fact]
    public void HolidayGiftPaysOnce()
    {
        LoadLaterRun();
        Assert.False(HappyHolidayPopup.IsGetHappyHolidayPopup());
        APPopupManager.Show("HappyHolidayPopup", Page);
        Assert.Equal(1, PlayerPrefs.GetInt("HAPPY_HOLIDAY", 0));
        Run("tap HappyHolidayPopup.OnClickOK", "tap HappyHolidayPopup.OnClickOK", "wait 2");
        Assert.Equal(100, Wallet.GetItemCount("coin"));
        Assert.DoesNotContain("HappyHolidayPopup", Popups);
        Assert.Equal("100", ((TMPro.TextMeshProUGUI)Scenes.Get(Host.Find("HappyHolidayPopup").GetComponent<HappyHolidayPopup>(), "coinText")).text);
    }

    /// <summary>Escape claims the holiday gift too, and a later Close does not pay again.</summary>
    [Fact]
    public void HolidayGiftEscapeClaims()
    {
        LoadLaterRun();
        APPopupManager.Show("HappyHolidayPopup", Page);
        Run("key Escape", "wait 0.1");
        Assert.Equal(100, Wallet.GetItemCount("coin"));
        Run("tap HappyHolidayPopup.OnClickClose", "wait 2");
        Assert.Equal(100, Wallet.GetItemCount("coin"));
        Assert.DoesNotContain("HappyHolidayPopup", Popups);
    }

    /// <summary>No notice while the version stays; one notice after it changed, not again in the run after.</summary>
    [Fact]
    public void UpdateNoticeOnceAfterVersionChange()
    {
        LoadLaterRun();
        Assert.DoesNotContain("UpdatePopup", Popups);
        Environment.SetEnvironmentVariable("GAME_BUNDLE_VERSION", "2.0.0");
        Load("play");
        Assert.Equal("UpdatePopup", Popups);
        Run("tap UpdatePopup.OnClickClose");
        Load("play");
        Assert.DoesNotContain("UpdatePopup", Popups);
        Assert.Equal("2.0.0", PlayerPrefs.GetString("APP_VERSION", ""));
    }
}
