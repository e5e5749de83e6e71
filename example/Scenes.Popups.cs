/*
 * Builds every popup under one "Popups" root, each as a child object named after its handler
 * class, with a title label and the fields its handler reads. BuildPopups assigns the shared
 * static `popups` root first, because Popup<T> parents each new object under it. It then creates
 * the popups in order and leaves the daily reward, the store and the result to their own builders.
 * Only after all are built does it walk the root's children, calling Fill on each handler and then
 * deactivating it. Handler keys such as "PlaySettingPopup.OnClickSound" follow the Type.Method
 * form that Shell.Tap uses.
 */
using Alpha;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The popups the code shows by name: inactive objects with the fields their scripts read.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The root of all popups; it is null until BuildPopups sets it, so Popup&lt;T&gt; depends on
    /// that assignment having run.
    /// </summary>
    private static GameObject popups;

    /// <summary>A popup object named after its class, with a title; made inactive once the scene is built.</summary>
    private static T Popup<T>(string title) where T : APPopupHandler
    {
        // The object name is the class name, e.g. "StorePopup", which is also what Shell.Screen
        // prints for a shown popup.
        GameObject go = Obj(typeof(T).Name, popups);
        // A null title adds no label; QuitPopup and ResultPopup use this and show their text
        // through their own fields.
        if (title != null)
        {
            Label(go, "title", title);
        }
        return go.AddComponent<T>();
    }

    private static void BuildPopups()
    {
        popups = Obj("Popups");
        var holiday = Popup<HappyHolidayPopup>("Happy holidays! 100 coins for you (OK)");
        // The gift and the coin icon are the start and end positions for the coin reward; the icon
        // sits at (-2, 5), as it does in the store, result and daily-reward popups.
        Set(holiday, "coinText", Text(holiday.gameObject, "coins"), "startPos", Obj("gift", holiday.gameObject).transform,
            "endPos", Obj("coinIcon", holiday.gameObject, -2f, 5f).transform);
        Popup<UpdatePopup>("The game was updated!");
        BuildDailyReward();
        foreach (string name in new[] { "LevelSettingPopup", "PlaySettingPopup" })
        {
            // The name picks both the class and the handler-key prefix. "PlaySettingPopup" gives a
            // PlaySettingPopup titled "Paused" whose toggles use "PlaySettingPopup.OnClickSound"
            // and "PlaySettingPopup.OnClickPush"; the other name gives a LevelSettingPopup titled
            // "Settings".
            APPopupHandler settings = name == "PlaySettingPopup" ? Popup<PlaySettingPopup>("Paused") : Popup<LevelSettingPopup>("Settings");
            Set(settings, "soundToggle", Tog(settings.gameObject, "sound", name + ".OnClickSound", "soundToggle"),
                "pushToggle", Tog(settings.gameObject, "push", name + ".OnClickPush", "pushToggle"));
        }
        var help = Popup<HowToPlayPopup>("How to play");
        // The five page labels are children of "Pages", which also carries the horizontal snap
        // scroll rect.
        GameObject pages = Obj("Pages", help.gameObject);
        Label(pages, "page1", "Drag the slider to aim, let go to shoot");
        Label(pages, "page2", "Each hit takes one life from a brick; break them all to clear the level");
        Label(pages, "page3", "Items: extra ball, booster, bomb (its row), row and column lines, move-up");
        Label(pages, "page4", "The bricks move down a row each turn; keep them off the bottom");
        Label(pages, "page5", "A full booster gauge fires power balls that hit twice");
        Set(help, "scrollRectSnap", pages.AddComponent<APHorizontalScrollRectSnap>(), "pageInfo", Text(help.gameObject, "page"));
        BuildStore();
        var quit = Popup<QuitPopup>(null);
        Set(quit, "text", Text(quit.gameObject, "text"));
        var revival = Popup<RevivalPopup>("Continue for 200 coins? (Play)");
        GameObject noThanks = Btn(revival.gameObject, "btnNoThanks", "No thanks");
        // The No thanks button also gets an Image, and its TextMeshProUGUI is read from the button
        // object itself.
        Set(revival, "btnNoThanks", noThanks, "btnNoThanksBg", noThanks.AddComponent<Image>(),
            "btnNoThanksText", noThanks.GetComponent<TMPro.TextMeshProUGUI>(), "coinText", Text(revival.gameObject, "coins"));
        BuildResult();
        Popup<HavingFunPopup>("Having fun? (OK / Cancel)");
        Popup<RatePopup>("Rate us in the store? (OK / Cancel)");
        Popup<FeedbackPopup>("Tell us what to make better? (OK / Cancel)");
        Popup<ThankyouPopup>("Thank you!");
        var restore = Popup<RestorePopup>("Restore your purchases? (OK / Cancel)");
        Set(restore, "restoreCurtain", Label(restore.gameObject, "curtain", "restoring..."));
        // Every direct child of the root was made by Popup<T>, including those from the helper
        // builders, so each has an APPopupHandler. Fill runs before SetActive(false) on each one.
        foreach (Transform popup in popups.transform)
        {
            Fill(popup.GetComponent<APPopupHandler>());
            popup.gameObject.SetActive(false);
        }
    }

    /// <summary>Seven days, each with its label, coins, claimed mark and shine.</summary>
    private static void BuildDailyReward()
    {
        var daily = Popup<DailyRewardPopup>("Daily reward (Claim / Close; Video doubles it)");
        var days = new TMPro.TextMeshProUGUI[7];
        var counts = new TMPro.TextMeshProUGUI[7];
        var checks = new GameObject[7];
        var dayObjects = new Transform[7];
        var shines = new GameObject[7];
        for (int i = 0; i < 7; i++)
        {
            // Days 1–4 form the top row at y 1 and days 5–7 the bottom row at y -1. x is (i % 4) −
            // 1.5, so day 6 (i = 5) sits at (-0.5, -1).
            GameObject day = Obj("Day" + (i + 1), daily.gameObject, (i % 4) - 1.5f, i < 4 ? 1f : -1f);
            dayObjects[i] = day.transform;
            // Names are 1-based ("Day1", "day1", "coins1", "check1") while the arrays are 0-based,
            // so index 0 is Day1.
            days[i] = Text(day, "day" + (i + 1));
            counts[i] = Text(day, "coins" + (i + 1));
            checks[i] = Label(day, "check" + (i + 1), "claimed");
            shines[i] = Obj("shine", day);
            shines[i].AddComponent<ShineRotate>().zSpeed = 90f;
        }
        // All five arrays are passed in day order, so index i of each one belongs to the same day.
        Set(daily, "coinText", Text(daily.gameObject, "coins"), "coinIcon", Obj("coinIcon", daily.gameObject, -2f, 5f).transform,
            "days", days, "counts", counts, "checks", checks, "dayObjects", dayObjects, "shines", shines,
            "btnVideo", Btn(daily.gameObject, "btnVideo", "video x2"));
    }

    /// <summary>The shop: remove-ads and five coin packs with their prices, curtain, video button and glows.</summary>
    private static void BuildStore()
    {
        var store = Popup<StorePopup>("Store");
        GameObject go = store.gameObject;
        // There are six items, with "RemoveAds" at index 0 and the coin packs at indices 1–5.
        string[] ids = { "RemoveAds", "100coins", "300coins", "550coins", "1150coins", "2360coins" };
        var prices = new TMPro.TextMeshProUGUI[6];
        var items = new RectTransform[6];
        // Coin start points and glows exist only for the five coin packs, so these arrays have
        // five slots.
        var starts = new Transform[5];
        var glows = new Transform[5];
        for (int i = 0; i < 6; i++)
        {
            // Items stack downwards one unit apart: y = 2 − i gives 2 for RemoveAds and −3 for
            // "2360coins".
            GameObject item = Obj("item_" + ids[i], go, 0f, 2f - i);
            items[i] = Rect(item);
            prices[i] = Text(item, ids[i]);
            // This skips RemoveAds and shifts by one, so "300coins" (i = 2) writes starts[1] and
            // glows[1].
            if (i > 0)
            {
                starts[i - 1] = Obj("coinStart", item).transform;
                glows[i - 1] = Obj("glow", item).transform;
            }
        }
        // Unlike the daily reward, btnVideo here is the Image added to the button, not the button
        // object.
        Set(store, "coinText", Text(go, "coins"), "coinStartPos", starts, "coinEndPos", Obj("coinIcon", go, -2f, 5f).transform,
            "prices", prices, "storeCurtain", Label(go, "curtain", "waiting for the store..."), "itemTransforms", items,
            "btnVideo", Btn(go, "btnVideo", "video +10 coins").AddComponent<Image>(), "rubyGlows", glows);
    }

    /// <summary>The result: clear or fail, three stars, the reward-tier bar and its coins, next/retry and video.</summary>
    private static void BuildResult()
    {
        var result = Popup<ResultPopup>(null);
        GameObject go = result.gameObject;
        // The success label also holds a child Image named "text", which is handed over as
        // successText.
        GameObject success = Label(go, "success", "Clear!");
        GameObject play = Btn(go, "btnPlay", "next / retry");
        GameObject shine = Label(go, "itemShine", "reward ready (tap the ruby)");
        shine.AddComponent<ShineRotate>().zSpeed = 90f;
        // The three star labels pair with three particle objects, particle1 to particle3.
        Set(result, "success", success, "fail", Label(go, "fail", "Failed"), "stars", Labels(go, "star", 3, "*"),
            "starParticles", new[] { Obj("particle1", go), Obj("particle2", go), Obj("particle3", go) },
            "alreadyClear", Label(go, "alreadyClear", "already cleared"), "rewardProgress", Add<Image>(go, "rewardBar"),
            "levelInfo", Text(go, "level"), "coinText", Text(go, "coins"), "itemShine", shine,
            "coinEndPos", Obj("coinIcon", go, -2f, 5f).transform, "btnVideo", Btn(go, "btnVideo", "video +10 coins"),
            "videoRewardStartPos", Obj("videoStart", go).transform, "btnPlay", play, "btnPlayBg", play.AddComponent<Image>(),
            "btnPlayIcon", Add<Image>(play, "icon"), "successText", Add<Image>(success, "text"),
            "rewardCountText", Text(go, "rewardCount"), "rubyCount", Text(go, "rubies"));
    }
}
