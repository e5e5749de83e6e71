/*
 * Shows the level-select page: a coin counter and a recycled scroll list of pooled LevelWidget
 * items laid out in snake order. OnWillEnter subscribes to the widget click event and the three
 * scroll callbacks, and it chooses the first cell near the player's current level. The leave
 * handlers remove the click handler first, then clear the cells before detaching the scroll
 * callbacks. On entry a chain of popups may open one after another. A widget click switches to
 * PlayPage only once, and Escape asks to quit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Alpha;
using TMPro;
using UnityEngine;
using PriveLio;
using Data;

[SuppressMessage("ReSharper", "UnusedMember.Local")]
public class LevelPage : APPageHandler
{
    [SerializeField]
    private TextMeshProUGUI coinText;
    [SerializeField]
    private OptimizedScrollRect rect;
    /// <summary>
    /// Pooled items currently handed to the scroll rect; added in OnInstantiate and removed in
    /// OnRelease.
    /// </summary>
    private List<GameObject> widgets = new List<GameObject>();
    /// <summary>
    /// Cells per row, used to round counts down to whole rows and to mirror odd rows.
    /// </summary>
    const int width = 5;
    const float cellDistance = 167.68f;

    float viewHeight;
    float totalHeight;

    /// <summary>
    /// Set by the first widget click and cleared only on the next OnWillEnter, so repeated taps
    /// start only one change to PlayPage.
    /// </summary>
    bool isClick = false;

    /// <summary>
    /// Polls Escape every frame.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    public override void OnWillEnter(object param)
    {
        isClick = false;
        coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
        LevelWidget.OnClickWidget += OnClickWidget;

        // Rounds the cell count down to whole rows: 23 levels give 20 cells, so the last 3 levels
        // get no cell.
        int remainder = DataContainer<Root>.Data.pack.levels.Count % width;
        var current = DataContainer<Root>.Data.pack.levels.Count - remainder;

        rect.OnRelease += OnRelease;
        rect.OnInstantiate += OnInstantiate;
        rect.OnUpdateItemInfo += OnUpdateItemInfo;

        rect.totalCount = current;

        // Starts two rows before the current level's row, capped so the last 20 cells fill the
        // view. Example: index 37 rounds to 35 and starts at 25; with 30 levels the cap turns 25
        // into 10. An index of 10 or less starts at 0.
        remainder = DataContainer<Root>.Data.gameData.record.currentLevelIndex % width;
        current = DataContainer<Root>.Data.gameData.record.currentLevelIndex - remainder;

        if (current > 10)
        {
            current -= 10;

            if (current > DataContainer<Root>.Data.pack.levels.Count - 20)
            {
                current = DataContainer<Root>.Data.pack.levels.Count - 20;
            }
        }
        else
        {
            current = 0;
        }

        rect.RefillCells(current);

        viewHeight = rect.GetComponent<RectTransform>().rect.height;
        totalHeight = (current / width) * cellDistance;
    }

    private void OnRelease(Transform transform)
    {
        Singleton<ObjectPoolManager>.Instance.Release(transform.gameObject);
        // Puts the released item back under the pool's transform, keeping its local position
        // (worldPositionStays is false).
        transform.SetParent(Singleton<ObjectPoolManager>.Instance.myTransform, false);
        widgets.Remove(transform.gameObject);
    }

    private RectTransform OnInstantiate()
    {
        var item = Singleton<ObjectPoolManager>.Instance.GetObject<RectTransform>("LevelWidget");
        widgets.Add(item.gameObject);
        return item;
    }

    /// <summary>
    /// Receives cell i and initializes the widget with both the cell index and the level index it
    /// shows.
    /// </summary>
    private void OnUpdateItemInfo(Transform transform, int i)
    {
        var item = transform.GetComponent<LevelWidget>();
        int idx = i;
        // Rows alternate direction in a snake pattern. On odd rows the cell order is mirrored
        // within the row: i = 5..9 maps to levels 9..5, because i+(width-r)-(r+1) is the row
        // start plus width-1-r.
        if ((i / width) % 2 == 0)
        {
            item.Init(i, idx, DataContainer<Root>.Data.pack.levels[idx]);
        }
        else
        {
            idx = i + (width - (i % width)) - (i % width + 1);
            item.Init(i, idx, DataContainer<Root>.Data.pack.levels[idx]);
        }

    }

    public override void OnDidEnter(object param)
    {
        // Popups open in the order holiday, update, daily reward. Each one is checked and shown
        // only from the previous one's close callback, and the coin text is refreshed after the
        // holiday and daily reward popups close.
        if (HappyHolidayPopup.IsGetHappyHolidayPopup())
        {
            APPopupManager.Show("HappyHolidayPopup", this,
                p =>
                {
                    coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
                    if (UpdatePopup.CheckUpdatePopup())
                    {
                        APPopupManager.Show("UpdatePopup", this,
                            p1 =>
                            {
                                if (DailyRewardPopup.IsGetDailyReward())
                                {
                                    APPopupManager.Show("DailyRewardPopup", this,
                                        p2 =>
                                        {
                                            coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
                                        });
                                }
                            });
                    }
                    else
                    {
                        if (DailyRewardPopup.IsGetDailyReward())
                        {
                            APPopupManager.Show("DailyRewardPopup", this,
                                p1 =>
                                {
                                    coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
                                });
                        }
                    }
                });
        }
        else if (UpdatePopup.CheckUpdatePopup())
        {
            APPopupManager.Show("UpdatePopup", this,
                p =>
                {
                    if (DailyRewardPopup.IsGetDailyReward())
                    {
                        APPopupManager.Show("DailyRewardPopup", this,
                            p1 =>
                            {
                                coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
                            });
                    }
                });
        }
        else
        {
            if (DailyRewardPopup.IsGetDailyReward())
            {
                APPopupManager.Show("DailyRewardPopup", this,
                    p =>
                    {
                        coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
                    });
            }
        }
    }

    public override void OnWillLeave()
    {
        // Removes the handler from the static widget event so widgets stop calling this page once
        // it leaves.
        LevelWidget.OnClickWidget -= OnClickWidget;
    }

    public override void OnDidLeave()
    {
        // Clears the cells while the scroll callbacks are still attached, before removing them.
        rect.ClearCells();

        rect.OnRelease -= OnRelease;
        rect.OnInstantiate -= OnInstantiate;
        rect.OnUpdateItemInfo -= OnUpdateItemInfo;
    }

    public void OnClickWidget(LevelData levelData)
    {
        if (isClick == true)
        {
            return;
        }
        isClick = true;
        APSound.Play("btn", 1.0f, false);
        APPageManager.Change("PlayPage", levelData);
    }

    public void OnClickSetting()
    {
        APSound.Play("btn", 1.0f, false);
        // The popup's result decides what follows: the string "help" opens the how-to-play popup,
        // and a null result does nothing.
        APPopupManager.Show("LevelSettingPopup", this, p => 
        {
            if (p != null)
            {
                if (p.Equals("help"))
                {
                    APPopupManager.Show("HowToPlayPopup", this);
                }
            }
        });
    }

    public void OnClickStore()
    {
        APSound.Play("btn", 1.0f, false);
        APPopupManager.Show("StorePopup", this, p => 
        {
            coinText.text = string.Format("{0}", Wallet.GetItemCount("coin"));
        });
    }

    /// <summary>
    /// Escape is ignored during a page transition or while any popup is open; otherwise the quit
    /// popup opens with "level" as its parameter.
    /// </summary>
    private void OnEscape()
    {
        if (APPageManager.IsPlayingTransition == true)
        {
            return;
        }
        if (APPopupManager.CurrentPopup != null)
        {
            return;
        }

        APPopupManager.Show("QuitPopup", this, "level");
    }

}
