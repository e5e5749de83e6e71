using System;
using System.Linq;
using Alpha;
using PriveLio;
using TMPro;
using UnityEngine;
using Xunit;
using Ads = PriveLio.Context.AdManager;

/// <summary>The popups: daily reward, settings, help, quit, result, rating, revival, shop and restore.</summary>
public class PopupTests : GameTest
{
    private static string Top => APPopupManager.CurrentPopup?.name;

    private static int Coins => Wallet.GetItemCount("coin");

    private static int Flying => Host.SceneObjects.Count(g => g.activeInHierarchy && g.GetComponent<RubyItem>() != null);

    private static T Popup<T>() where T : Component => Host.Find(typeof(T).Name).GetComponent<T>();

    private static string Text(object owner, string field) => ((TMP_Text)Scenes.Get(owner, field)).text;

    private static bool Active(object owner, string field) => Scenes.Get(owner, field) is Component c ? c.gameObject.activeSelf : ((GameObject)Scenes.Get(owner, field)).activeSelf;

    private static string Day(int daysAgo) => DateTime.Now.AddDays(-daysAgo).ToString("yyyy/MM/dd 00:00:00");

    /// <summary>A later run's level page with today's daily reward already taken.</summary>
    private string LevelPage()
    {
        PlayerPrefs.SetString("REWARD_GET_DAY", Day(0));
        return LoadLaterRun();
    }

    /// <summary>The level played with today's daily reward already taken, so the level page opens bare.</summary>
    private string Play(int level)
    {
        PlayerPrefs.SetString("REWARD_GET_DAY", Day(0));
        return PlayLevel(level);
    }

    /// <summary>Plays the level, breaks every brick and ends the turn: the result popup opens.</summary>
    private string Clear(int level, Action<bool> ready = null)
    {
        Play(level);
        ready?.Invoke(true);
        Game.Blocks.ToList().ForEach(b => b.RemoveBlock());
        return Shoot() + EndTurn() + Run("wait 3");
    }

    /// <summary>Plays level 2 and ends turns until the rows reach the bottom: the revival offer opens.</summary>
    private void Lose()
    {
        Play(2);
        for (int i = 0; i < 12 && Top == null; i++)
        {
            Shoot();
            EndTurn();
        }
        Assert.Equal("RevivalPopup", Top);
    }

    /// <summary>The first claim pays day 1's 5 coins with a flying coin, the label follows, and not again that day.</summary>
    [Fact]
    public void DailyRewardPaysTheDayOncePerDay()
    {
        Assert.Contains("day1: Today", LoadLaterRun() + Run("screen"));
        var daily = Popup<DailyRewardPopup>();
        Assert.False(Active(daily, "btnVideo"));
        Run("tap DailyRewardPopup.OnClickClaim", "wait 0.5");
        Assert.Equal((5, 1, "0"), (Coins, Flying, Text(daily, "coinText")));
        Run("wait 0.8");
        Assert.Equal(("DailyRewardPopup", "5"), (Top, Text(daily, "coinText")));
        Run("wait 0.5");
        Assert.Equal((null, 1), (Top, PlayerPrefs.GetInt("REARD_GET_COUNT")));
        Assert.Equal("5", Text(Popup<LevelPage>(), "coinText"));
        Restart();
        Load("play");
        Assert.Null(Top);
    }

    /// <summary>After day 7 the cycle starts again at day 1, and closing pays it too.</summary>
    [Fact]
    public void DailyRewardCycleRestartsAfterDaySeven()
    {
        PlayerPrefs.SetInt("REARD_GET_COUNT", 7);
        PlayerPrefs.SetString("REWARD_GET_DAY", Day(1));
        string text = LoadLaterRun() + Run("screen", "tap DailyRewardPopup.OnClickClose", "wait 1.5");
        Assert.Contains("day1: Today", text);
        Assert.DoesNotContain("claimed", text);
        Assert.Equal((5, 1), (Coins, PlayerPrefs.GetInt("REARD_GET_COUNT")));
    }

    /// <summary>With a video ready the video button shows, and watching it pays double with two coins.</summary>
    [Fact]
    public void DailyRewardVideoDoubles()
    {
        Load("play");
        Restart();
        Ads.SetVideoReadyForTests(true);
        Load("play");
        Assert.True(Active(Popup<DailyRewardPopup>(), "btnVideo"));
        string text = Run("tap DailyRewardPopup.OnClickVideo", "wait 0.2");
        Assert.Contains("gain daily_video", text);
        Assert.Equal((10, 2), (Coins, Flying));
        Assert.Equal(new[] { "video:rewardad" }, Ads.Shown);
    }

    /// <summary>The pause menu resumes, helps, resets the level, switches sound and push, opens the privacy page and gives up the round.</summary>
    [Fact]
    public void PauseMenuOnThePlayPage()
    {
        Play(2);
        int blocks = Game.Blocks.Count;
        Game.Blocks[0].RemoveBlock();
        Run("tap PlayPage.OnClickPuase");
        Assert.Equal("PlaySettingPopup", Top);
        Run("tap PlaySettingPopup.OnClickPlay");
        Assert.Null(Top);
        Run("tap PlayPage.OnClickPuase", "tap PlaySettingPopup.OnClickHelp");
        Assert.Equal("HowToPlayPopup", Top);
        Run("tap HowToPlayPopup.OnClickClose", "tap PlayPage.OnClickPuase", "tap PlaySettingPopup.OnClickReset");
        Assert.Equal((blocks, 0, null), (Game.Blocks.Count, Game.Blocks.Count(b => b.IsRemove), Top));
        Alarm.Events.Clear();
        string text = Run("tap PlayPage.OnClickPuase", "tap PlaySettingPopup.OnClickSound", "tap PlaySettingPopup.OnClickPush",
            "tap PlaySettingPopup.OnClickGDPR", "tap PlaySettingPopup.OnClickHome");
        Assert.Equal((false, false, false), (APSound.EnableBGM, APSound.EnableSFX, APLNManager.IsEnabled));
        Assert.Equal(new[] { "AllUnregister" }, Alarm.Events);
        Assert.Contains("OpenURL: https://help.privelio.com/faq/terms_private?os=", text);
        Assert.Contains("give up this round", Text(Popup<QuitPopup>(), "text"));
        Run("tap QuitPopup.OnClickYes", "wait 1");
        Assert.Equal(("LevelPage", null), (APPageManager.CurrentPage.name, Top));
    }

    /// <summary>The pause menu waits while balls fly and while a tutorial runs.</summary>
    [Fact]
    public void PauseOnlyWhenReadyOutsideTutorial()
    {
        PlayLevel(1);
        Assert.True(Game.tutorialHandler.IsTutorial);
        Run("tap PlayPage.OnClickPuase");
        Assert.Null(Top);
        PlayLevel(2);
        Run("tap JoystickHandler.OnPointerDown", "tap JoystickHandler.OnPointerUp", "tap PlayPage.OnClickPuase");
        Assert.Equal((GameManager.GAMESTATE.SHOOT, null), (Game.State, Top));
    }

    /// <summary>The level page's settings switch sound and push, open the support page (over https) with the app's ids and the privacy page, and lead to help.</summary>
    [Fact]
    public void LevelSettings()
    {
        LevelPage();
        Alarm.Events.Clear();
        string text = Run("tap LevelPage.OnClickSetting", "tap LevelSettingPopup.OnClickSound", "tap LevelSettingPopup.OnClickPush",
            "tap LevelSettingPopup.OnClickPush", "tap LevelSettingPopup.OnClickContact", "tap LevelSettingPopup.OnClickGDPR");
        Assert.Equal((false, false, true), (APSound.EnableBGM, APSound.EnableSFX, APLNManager.IsEnabled));
        Assert.Equal(new[] { "AllUnregister", "Register ALARM_daily" }, Alarm.Events);
        Assert.Contains($"OpenURL: https://help.privelio.com/faq/?adid={Profile.ADID}&appid=zentanix&app_version=1.0.0&os={Application.platform}&pubid=zentanix", text);
        Assert.Contains("OpenURL: https://help.privelio.com/faq/terms_private?os=", text);
        Run("tap LevelSettingPopup.OnClickHelp");
        Assert.Equal("HowToPlayPopup", Top);
    }

    /// <summary>A Korean bundle id gives its third part as the publisher, and the app id loses its spaces.</summary>
    [Fact]
    public void ContactLinkForKoreanBundle()
    {
        Environment.SetEnvironmentVariable("GAME_BUNDLE_ID", "kr.co.pub.game");
        Environment.SetEnvironmentVariable("GAME_APP_ID", "my app");
        try
        {
            LevelPage();
            string text = Run("tap LevelPage.OnClickSetting", "tap LevelSettingPopup.OnClickContact");
            Assert.Contains("&appid=myapp&app_version=1.0.0&os=", text);
            Assert.Contains("&pubid=pub" + Environment.NewLine, text);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_BUNDLE_ID", null);
            Environment.SetEnvironmentVariable("GAME_APP_ID", null);
        }
    }

    /// <summary>Five pages with previous/next, the "n/5" label, and page 1 again after closing.</summary>
    [Fact]
    public void HowToPlayPages()
    {
        LevelPage();
        Run("tap LevelPage.OnClickSetting", "tap LevelSettingPopup.OnClickHelp");
        var help = Popup<HowToPlayPopup>();
        Assert.Equal("1/5", Text(help, "pageInfo"));
        Run("tap HowToPlayPopup.OnClickNext", "tap HowToPlayPopup.OnClickNext", "tap HowToPlayPopup.OnClickNext", "tap HowToPlayPopup.OnClickNext");
        Assert.Equal("5/5", Text(help, "pageInfo"));
        Assert.Contains("page: 4/5", Run("tap HowToPlayPopup.OnClickPrev", "screen"));
        string text = Run("tap HowToPlayPopup.OnClickClose", "tap LevelPage.OnClickSetting", "tap LevelSettingPopup.OnClickHelp", "screen");
        Assert.Contains("page: 1/5", text);
        Assert.Contains("Drag the slider", text);
    }

    /// <summary>On the level page Escape asks to quit; no and Escape close it, yes quits the app.</summary>
    [Fact]
    public void QuitPopupOnTheLevelPage()
    {
        LevelPage();
        Run("key Escape");
        Assert.Equal("QuitPopup", Top);
        Assert.Contains("quit?", Text(Popup<QuitPopup>(), "text"));
        Run("tap QuitPopup.OnClickNo", "key Escape", "key Escape");
        Assert.Equal((null, false), (Top, Host.QuitRequested));
        Run("key Escape");
        Assert.Equal("QuitPopup", Top);
        Run("tap QuitPopup.OnClickYes");
        Assert.True(Host.QuitRequested);
    }

    /// <summary>Clearing level 5 shows three stars, fills the tier bar, pays the tier's coins on next, checks the interstitial and saves progress.</summary>
    [Fact]
    public void ResultFillsTheTierAndPaysIt()
    {
        string text = Clear(5, Ads.SetInterstitialReadyForTests) + Run("screen");
        var result = Popup<ResultPopup>();
        Assert.True(Active(result, "itemShine"));
        Assert.False(Active(result, "btnVideo"));
        Assert.Equal(3, ((GameObject[])Scenes.Get(result, "stars")).Count(s => s.transform.localScale.x > 0));
        Assert.Contains("rubies: x50", text);
        Assert.Contains("rewardCount: 5/5", text);
        Run("tap ResultPopup.OnClickNext", "wait 0.5");
        Assert.Equal((50, 1, "ResultPopup"), (Coins, Flying, Top));
        text = Run("wait 1", "screen");
        Assert.Equal((null, 1), (Top, PlayerPrefs.GetInt("REWARD_GET_COUNT")));
        Assert.Contains("LEVEL-6", text);
        Assert.Equal(new[] { "interstitial:clear" }, Ads.Shown);
        Assert.Contains("\"currentLevelIndex\":5", PlayerPrefs.GetString("game"));
        Assert.Contains("\"isClear\":true", PlayerPrefs.GetString("level_5"));
        Assert.Contains("\"starCount\":3", PlayerPrefs.GetString("level_5"));
        Assert.Equal(1f, ((UnityEngine.UI.Image)Scenes.Get(result, "rewardProgress")).fillAmount);
    }

    /// <summary>A level cleared before shows so and pays no tier coins.</summary>
    [Fact]
    public void ResultForAClearedLevelPaysNoTier()
    {
        PlayerPrefs.SetString("level_5", "{\"isClear\":true,\"starCount\":3}");
        PlayerPrefs.SetString("game", "{\"currentLevelIndex\":5}");
        string text = Clear(5) + Run("screen", "tap ResultPopup.OnClickNext", "wait 1.5");
        Assert.Contains("already cleared", text);
        Assert.DoesNotContain("reward ready", text);
        Assert.Equal((0, null), (Coins, Top));
    }

    /// <summary>With a video ready the result pays 10 coins for it, then close goes to the level page.</summary>
    [Fact]
    public void ResultVideoBonusThenClose()
    {
        Clear(2, Ads.SetVideoReadyForTests);
        var result = Popup<ResultPopup>();
        Assert.True(Active(result, "btnVideo"));
        Run("tap ResultPopup.OnClickVideo", "wait 0.5");
        Assert.Equal((10, 1, "0", false), (Coins, Flying, Text(result, "coinText"), Active(result, "btnVideo")));
        Run("wait 1", "tap ResultPopup.OnClickClose", "wait 1");
        Assert.Equal("10", Text(result, "coinText"));
        Assert.Equal(("LevelPage", null), (APPageManager.CurrentPage.name, Top));
    }

    /// <summary>At level 10 having fun? yes leads to the rating, which opens the store and thanks; only once.</summary>
    [Fact]
    public void RatingFlowAtLevelTen()
    {
        Clear(10);
        Assert.Equal("HavingFunPopup", Top);
        Run("tap HavingFunPopup.OnClickOK");
        Assert.Equal("RatePopup", Top);
        Assert.Contains("Billing: store page opened", Run("tap RatePopup.OnClickOK"));
        Assert.Equal(("ThankyouPopup", 1), (Top, PlayerPrefs.GetInt("RATE_THANKYOU")));
        Run("tap ThankyouPopup.OnClickOK", "tap ResultPopup.OnClickNext", "wait 1.5");
        Assert.Null(Top);
        Clear(10);
        Assert.Equal("ResultPopup", Top);
    }

    /// <summary>The level-69 prompt is skipped after a thank-you; without one, no leads to feedback and the support page.</summary>
    [Fact]
    public void RatingAtLevel69AndFeedback()
    {
        LevelPage();
        DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex = 69;
        PlayerPrefs.SetInt("RATE_THANKYOU", 1);
        APPopupManager.Show("ResultPopup", APPageManager.CurrentPage, new object[] { 3, true, 69, false, 0 }, null);
        Run("wait 3");
        Assert.Equal("ResultPopup", Top);
        PlayerPrefs.DeleteKey("RATE_THANKYOU");
        APPopupManager.CurrentPopup.Hide();
        APPopupManager.Show("ResultPopup", APPageManager.CurrentPage, new object[] { 3, true, 69, false, 0 }, null);
        Run("wait 3", "tap HavingFunPopup.OnClickCancel");
        Assert.Equal("FeedbackPopup", Top);
        Assert.Contains("OpenURL: http://help.privelio.com/faq/?adid=", Run("tap FeedbackPopup.OnClickOK"));
        Assert.Equal("ThankyouPopup", Top);
    }

    /// <summary>Revival waits for its intro, opens the store with too few coins, and with 200 takes them and plays on without the three lowest rows' bricks, items kept.</summary>
    [Fact]
    public void RevivalCostsTwoHundredCoins()
    {
        Lose();
        Assert.Equal(GameManager.GAMESTATE.END, Game.State);
        Run("tap RevivalPopup.OnClickPlay");
        Assert.Equal("RevivalPopup", Top);
        Run("wait 1.5", "tap RevivalPopup.OnClickPlay");
        Assert.Equal("StorePopup", Top);
        Run("tap StorePopup.OnClickClose");
        Wallet.Gain("coin", 250, "test");
        Run("tap RevivalPopup.OnClickPlay");
        Assert.Equal((50, null, GameManager.GAMESTATE.READY), (Coins, Top, Game.State));
        Assert.DoesNotContain(Game.Blocks, b => b.Height < -2 && b.TT == TileType.Normal);
        Assert.Equal(2, Blocks(TileType.BallAdd).Count);
        Assert.Equal(2, PlayerPrefs.GetInt(RevivalPopup.FIRST_REVIVAL_LEVEL));
    }

    /// <summary>No thanks shows the failed result, whose retry replays the level without progress.</summary>
    [Fact]
    public void RevivalNoThanksShowsTheResult()
    {
        Lose();
        string text = Run("wait 1.5", "tap RevivalPopup.OnClickNoThanks", "wait 1", "screen", "tap ResultPopup.OnClickNext");
        Assert.Contains("fail: Failed", text);
        Assert.Equal((null, GameManager.GAMESTATE.READY, 0), (Top, Game.State, DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex));
        Assert.Contains("LEVEL-2", Run("screen"));
    }

    /// <summary>The shop shows prices; an unpaid purchase pays nothing; paid packs fly coins, remove-ads hides its offer, the first buy is logged once; restore opens.</summary>
    [Fact]
    public void ShopBuysOnlyWhenPaid()
    {
        LevelPage();
        string text = Run("tap LevelPage.OnClickStore", "screen", "tap StorePopup.OnClickItem 100coins");
        Assert.Contains("100coins: $ 0.99", text);
        Assert.Contains("RemoveAds: $ 2.99", text);
        Assert.Contains("Billing: price.100coins not paid", text);
        var store = Popup<StorePopup>();
        Assert.Equal((0, 0, false), (Coins, Flying, Active(store, "storeCurtain")));
        Context.UncleBill.PayForTests(true);
        Run("tap StorePopup.OnClickItem 100coins", "tap StorePopup.OnClickItem RemoveAds");
        Assert.Equal((100, 1, 1, false), (Coins, Flying, Wallet.GetItemCount("RemoveAds"), Active(store, "storeCurtain")));
        Assert.False(Host.Find("item_RemoveAds").activeSelf);
        Assert.Single(DWATTHelper.Events, e => e.Contains("FIRST_BUY_LEVEL"));
        Run("wait 1.3", "tap StorePopup.OnClickRestore");
        Assert.Equal(("100", "RestorePopup"), (Text(store, "coinText"), Top));
    }

    /// <summary>The store's video pays 10 coins only while an ad is ready.</summary>
    [Fact]
    public void ShopVideoCoins()
    {
        LevelPage();
        Run("tap LevelPage.OnClickStore", "tap StorePopup.OnClickVideo");
        var button = (UnityEngine.UI.Image)Scenes.Get(Popup<StorePopup>(), "btnVideo");
        Assert.Equal((0, "btn_green_shop_grey"), (Coins, button.sprite.name));
        Ads.SetVideoReadyForTests(true);
        Run("wait 0.2");
        Assert.Equal("btn_green_shop", button.sprite.name);
        Run("tap StorePopup.OnClickVideo", "wait 0.2");
        Assert.Equal((10, 1, "btn_green_shop_grey"), (Coins, Flying, button.sprite.name));
    }

    /// <summary>Restore gives back a lost non-consumable once and sets the restored flag.</summary>
    [Fact]
    public void RestoreGivesBackNonConsumables()
    {
        LevelPage();
        Context.UncleBill.PayForTests(true);
        Run("tap LevelPage.OnClickStore", "tap StorePopup.OnClickItem RemoveAds", "tap StorePopup.OnClickItem 100coins");
        PlayerPrefs.DeleteKey("PriveLio.Wallet.RemoveAds");
        PlayerPrefs.DeleteKey("PriveLio.Wallet.coin");
        Run("tap StorePopup.OnClickRestore", "tap RestorePopup.OnClickOK");
        Assert.Equal((1, 0, "StorePopup"), (Wallet.GetItemCount("RemoveAds"), Coins, Top));
        Run("tap StorePopup.OnClickRestore", "tap RestorePopup.OnClickOK");
        Assert.Equal(1, Wallet.GetItemCount("RemoveAds"));
        Assert.Equal(1, PlayerPrefs.GetInt("PriveLioPlatform.UncleBill.Restored"));
    }
}
