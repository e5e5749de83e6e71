/*
 * Coin and remove-ads store. Opening refreshes the balance, fills price labels from the catalogue,
 * and hides the remove-ads entry once it is owned. It also starts a poll that greys the free-video
 * button until an ad is ready. Buying raises a curtain that blocks Close, Escape, Restore and
 * other items until the store answers. On success the wallet is credited and saved, and a pooled
 * ruby flies to the balance label. A watched video gives 10 coins and restarts the poll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alpha;
using PriveLio;
using static PriveLio.Context;
using PriveLio.Store;
using TMPro;
using BNB;

public class StorePopup : APPopupHandler
{
    [SerializeField] private TextMeshProUGUI coinText;
    [SerializeField] private Transform[] coinStartPos;
    [SerializeField] private Transform coinEndPos;
    [SerializeField] private TextMeshProUGUI[] prices;
    [SerializeField] private GameObject storeCurtain;
    [SerializeField] private RectTransform[] itemTransforms;
    [SerializeField] private Image btnVideo;
    [SerializeField] private Transform[] rubyGlows;

    /// <summary>
    /// Handle of the running video poll. It is cleared when the poll ends by itself or when the
    /// popup leaves.
    /// </summary>
    private Coroutine coroutine;

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");

        coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));

        storeCurtain.SetActive(false);

        SetPrices();
        SetItems();

        coroutine = StartCoroutine(CoCheckVideo());
    }
    public override void OnWillLeave()
    {
        APSound.Play("popup");

        if (coroutine != null)
        {
            // Stopping here keeps the poll from changing the button sprite after the popup has
            // closed.
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    /// <summary>
    /// Hides each glow whose world y falls outside the band between -3.3 and 3.1. A glow at y = 3.2
    /// is hidden; one at 0 is shown.
    /// </summary>
    public void OnChangeValue()
    {
        for (int i = 0; i < rubyGlows.Length; i++)
        {
            if (rubyGlows[i].transform.position.y <= -3.3f)
            {
                rubyGlows[i].gameObject.SetActive(false);
            }
            else if (rubyGlows[i].transform.position.y >= 3.1f)
            {
                rubyGlows[i].gameObject.SetActive(false);
            }
            else
            {
                rubyGlows[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Entry 0 is hidden whenever the wallet holds at least one RemoveAds, and shown otherwise.
    /// </summary>
    void SetItems()
    {
        if (Wallet.GetItemCount("RemoveAds") > 0)
        {
            itemTransforms[0].gameObject.SetActive(false);
        }
        else
        {
            itemTransforms[0].gameObject.SetActive(true);
        }
    }

    IEnumerator CoCheckVideo()
    {
        bool isDone = false;

        // Polls every 0.1 s, showing the green sprite when a video is ready and the grey one
        // otherwise. It ends at the first poll that finds one ready.
        while (!isDone)
        {
            if (Context.AdManager.IsPossibleToShowVideo())
            {
                btnVideo.sprite = SpriteManager.Instance.GetSprite("btn_green_shop");
            }
            else
            {
                btnVideo.sprite = SpriteManager.Instance.GetSprite("btn_green_shop_grey");
            }

            isDone = Context.AdManager.IsPossibleToShowVideo();

            yield return new WaitForSeconds(0.1f);
        }

        coroutine = null;
    }

    void SetPrices()
    {
        ShopItem si = null;
        // The order must match the prices array: index 0 is RemoveAds and 1 to 5 are the coin
        // packs. Items missing from the catalogue keep their existing label.
        string[] items = new string[] { "RemoveAds", "100coins", "300coins", "550coins", "1150coins", "2360coins" };

        for (int i = 0; i < items.Length; ++i)
        {
            si = Context.UncleBill.GetShopItemByID(items[i]);

            if (si != null)
            {
                prices[i].text = string.Format("$ {0}", si.GetPrice());
            }
        }
    }

    public void OnClickClose()
    {
        if (storeCurtain.activeSelf)
            return;

        APSound.Play("btn");
        Hide();
    }

    void OnEscape()
    {
        if (storeCurtain.activeSelf)
            return;

        if (this.IsPlayingAnimation)
            return;

        if (APPopupManager.CurrentPopup != this)
            return;
        Hide(null);
    }

    public void OnClickRestore()
    {
        if (storeCurtain.activeSelf)
            return;

        APSound.Play("btn");

        APPopupManager.Show("RestorePopup", APPageManager.CurrentPage);
    }

    public void OnClickItem(string id)
    {
        if (storeCurtain.activeSelf)
            return;

        ShopItem sitem = Context.UncleBill.GetShopItemByID(id);

        if (sitem == null)
            return;

        // Captured before buying; when it was false, a successful purchase logs FIRST_BUY_LEVEL
        // with the level index plus one.
        bool isFirstBuy = UncleBill.IsRich;

        APSound.Play("btn");
        // The curtain stays up until the store callback, success or not, blocking repeat purchases
        // meanwhile.
        storeCurtain.SetActive(true);

        UncleBill.AskForBuy(sitem.GetPriceID(), sitem.consumable, (success) =>
        {
            if (success)
            {
                Wallet.Gain(sitem, "iap");
                Wallet.Save();

                Vector3 pos = Vector3.zero;

                // coinStartPos[0] to [4] follow the packs from 100 to 2360 coins. RemoveAds leaves
                // pos at zero but launches no ruby.
                if (id.Equals("100coins"))
                {
                    pos = coinStartPos[0].position;
                }
                else if (id.Equals("300coins"))
                {
                    pos = coinStartPos[1].position;
                }
                else if (id.Equals("550coins"))
                {
                    pos = coinStartPos[2].position;
                }
                else if (id.Equals("1150coins"))
                {
                    pos = coinStartPos[3].position;
                }
                else if (id.Equals("2360coins"))
                {
                    pos = coinStartPos[4].position;
                }

                if (!id.Equals("RemoveAds"))
                {
                    RubyItem ruby = ObjectPoolManager.Instance.GetObject<RubyItem>("RubyItem");
                    ruby.StartMove(pos, coinEndPos.position, () =>
                    {
                        coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
                    });
                }

                if (!isFirstBuy)
                {
                    DWATTHelper.logEvent("FIRST_BUY_LEVEL", DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex + 1);
                }

                // Re-run so a bought RemoveAds hides its entry at once.
                SetItems();
            }

            storeCurtain.SetActive(false);
        });
    }

    public void OnClickVideo()
    {
        // The greyed button does nothing until an ad is ready.
        if (!Context.AdManager.IsPossibleToShowVideo())
            return;

        APSound.Play("btn");

        Context.AdManager.ShowVideo("rewardad", (result) =>
        {
            if (result)
            {
                Wallet.Gain("coin", 10, "store_video");
                Wallet.Save();

                // Video coins fly from the largest pack's start position.
                Vector3 pos = coinStartPos[4].position;

                RubyItem ruby = ObjectPoolManager.Instance.GetObject<RubyItem>("RubyItem");
                ruby.StartMove(pos, coinEndPos.position, () =>
                {
                    coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
                });

                // Restarts the poll, which greys the button until the next video is ready.
                coroutine = StartCoroutine(CoCheckVideo());
            }
        }, 0);
    }
}
