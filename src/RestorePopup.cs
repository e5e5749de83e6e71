/*
 * Restores earlier purchases. OK raises a curtain that blocks every button and Escape, asks the
 * store for previously bought price IDs, and grants any missing non-consumable. It then drops the
 * curtain and hides.
 */
using UnityEngine;
using Alpha;
using PriveLio;
using static PriveLio.Context;
using PriveLio.Store;

public class RestorePopup : APPopupHandler
{
    [SerializeField] private GameObject restoreCurtain;

    public override void OnWillEnter(object param)
    {
        APSound.Play("popup");

        // Reset on each opening so the popup always starts out accepting input.
        restoreCurtain.SetActive(false);
    }
    public override void OnWillLeave()
    {
        APSound.Play("popup");
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    public void OnClickClose()
    {
        APSound.Play("btn");
        Hide();
    }

    void OnEscape()
    {
        if (restoreCurtain.activeSelf)
            return;

        if (this.IsPlayingAnimation)
            return;

        if (APPopupManager.CurrentPopup != this)
            return;
        Hide(null);
    }

    public void OnClickCancel()
    {
        if (restoreCurtain.activeSelf)
            return;

        APSound.Play("btn");
        Hide();
    }

    public void OnClickOK()
    {
        // A second tap cannot start another restore while one is pending.
        if (restoreCurtain.activeSelf)
            return;

        restoreCurtain.SetActive(true);
        APSound.Play("btn");

        UncleBill.RestoreAllPurchases((items) =>
        {
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    ShopItem si = Context.UncleBill.GetShopItemByPriceID(items[i]);

                    if (si != null)
                    {
                        if (!si.consumable)
                        {
                            // Only the first reward package is checked. The grant happens only
                            // when the wallet lacks that item or holds zero of it, so restoring
                            // twice does not duplicate owned items.
                            ShopItem.Package package = si.rewards[0];
                            InventoryItem ii = Wallet.Get(package.itemId);

                            if (ii == null || ii.count == 0)
                            {
                                Wallet.Gain(si, "restore");
                            }
                        }
                    }
                }

                // The flag is written only when the store returned a list; on a null result the
                // curtain still drops and the popup still closes.
                PlayerPrefs.SetInt("PriveLioPlatform.UncleBill.Restored", 1);
            }

            restoreCurtain.SetActive(false);
            Hide();
        });
    }
}
