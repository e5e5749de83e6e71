// Stand-in for the publisher's SDK context: app ids, the ad service and the billing service.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PriveLio.Store;

namespace PriveLio
{
    /// <summary>The SDK's services.</summary>
    public static class Context
    {
        /// <summary>App ids and install state.</summary>
        public static class BMPlatform
        {
            /// <summary>Set by Platform.Init.</summary>
            public static bool isFirstRun;

            /// <summary>Setting GAME_APP_ID, default "zentanix".</summary>
            public static string appID => Platform.Setting("GAME_APP_ID", "zentanix");
        }

        /// <summary>Ads: nothing is ready unless a test's own call makes it so; a ready ad is used up when shown.</summary>
        public static class AdManager
        {
            private static bool videoReady;
            private static bool interstitialReady;

            /// <summary>Ads shown, e.g. "video:rewardad", "interstitial:clear".</summary>
            public static readonly List<string> Shown = new List<string>();

            static AdManager()
            {
                Host.resetHooks += () =>
                {
                    videoReady = interstitialReady = IsRunning = false;
                    SkippedSeconds = 0f;
                    Shown.Clear();
                };
            }

            /// <summary>Whether Run was called after the last Stop.</summary>
            public static bool IsRunning { get; private set; }

            public static float SkippedSeconds { get; private set; }

            /// <summary>For tests only.</summary>
            public static void SetVideoReadyForTests(bool ready) => videoReady = ready;

            /// <summary>For tests only.</summary>
            public static void SetInterstitialReadyForTests(bool ready) => interstitialReady = ready;

            public static bool IsPossibleToShowVideo() => videoReady;

            /// <summary>False after Stop, until Run.</summary>
            public static bool IsPossibleToShowInterstitial(string placement, bool force) => IsRunning && interstitialReady;

            /// <summary>Answers true when a video was ready, else false.</summary>
            public static void ShowVideo(string placement, Action<bool> callback, int option = 0)
            {
                bool shown = videoReady;
                videoReady = false;
                if (shown)
                {
                    Shown.Add("video:" + placement);
                }
                Debug.Log("Ads: video " + placement + (shown ? " watched" : " not available"));
                callback?.Invoke(shown);
            }

            /// <summary>Does nothing when none is ready.</summary>
            public static void ShowInterstitial(string placement, bool force, Action done)
            {
                if (!interstitialReady)
                {
                    return;
                }
                interstitialReady = false;
                Shown.Add("interstitial:" + placement);
                Debug.Log("Ads: interstitial " + placement);
                done?.Invoke();
            }

            public static void Run(int interval) => IsRunning = true;

            public static void Stop() => IsRunning = false;

            public static void SkipInterstitial(float seconds) => SkippedSeconds = seconds;
        }

        /// <summary>Billing and the shop's catalogue; purchases stay unpaid unless a test's own call pays.</summary>
        public static class UncleBill
        {
            private const string RichKey = "PriveLio.UncleBill.Rich";
            private const string OwnedKey = "PriveLio.UncleBill.Owned";
            private static bool payForTests;

            private static readonly ShopItem[] catalogue =
            {
                Item("RemoveAds", false, "RemoveAds", 1, "2.99"),
                Item("100coins", true, "coin", 100, "0.99"),
                Item("300coins", true, "coin", 300, "2.99"),
                Item("550coins", true, "coin", 550, "4.99"),
                Item("1150coins", true, "coin", 1150, "9.99"),
                Item("2360coins", true, "coin", 2360, "19.99"),
            };

            static UncleBill()
            {
                Host.resetHooks += () => payForTests = false;
            }

            /// <summary>Whether anything was ever bought.</summary>
            public static bool IsRich => PlayerPrefs.GetInt(RichKey, 0) == 1;

            /// <summary>For tests only: AskForBuy answers paid (true) or unpaid (false) until changed.</summary>
            public static void PayForTests(bool pay) => payForTests = pay;

            public static ShopItem GetShopItemByID(string id) => catalogue.FirstOrDefault(i => i.id == id);

            public static ShopItem GetShopItemByPriceID(string priceId) => catalogue.FirstOrDefault(i => i.priceId == priceId);

            /// <summary>Answers whether it was paid; a paid non-consumable is kept for restore.</summary>
            public static void AskForBuy(string priceId, bool consumable, Action<bool> callback)
            {
                bool paid = payForTests;
                Debug.Log("Billing: " + priceId + (paid ? " paid" : " not paid"));
                if (paid)
                {
                    PlayerPrefs.SetInt(RichKey, 1);
                    List<string> owned = Owned();
                    if (!consumable && !owned.Contains(priceId))
                    {
                        PlayerPrefs.SetString(OwnedKey, string.Join(",", owned.Append(priceId)));
                    }
                    PlayerPrefs.Save();
                }
                callback?.Invoke(paid);
            }

            /// <summary>Answers with the price ids of the non-consumables bought.</summary>
            public static void RestoreAllPurchases(Action<string[]> callback) => callback?.Invoke(Owned().ToArray());

            public static void OpenStore() => Debug.Log("Billing: store page opened");

            private static List<string> Owned() => PlayerPrefs.GetString(OwnedKey, string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();

            private static ShopItem Item(string id, bool consumable, string itemId, int count, string price)
            {
                return new ShopItem
                {
                    id = id,
                    consumable = consumable,
                    rewards = new[] { new ShopItem.Package { itemId = itemId, count = count } },
                    price = price,
                    priceId = "price." + id,
                };
            }
        }
    }
}
