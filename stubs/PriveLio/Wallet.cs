// Stand-in for the publisher's SDK wallet: item counts kept in PlayerPrefs.
using System;
using UnityEngine;
using PriveLio.Store;

namespace PriveLio
{
    /// <summary>An item and how many the player holds.</summary>
    public class InventoryItem
    {
        public string id;
        public int count;

        public InventoryItem(string id, int count)
        {
            this.id = id;
            this.count = count;
        }
    }

    /// <summary>The player's items; Save writes them to disk.</summary>
    public static class Wallet
    {
        private const string Prefix = "PriveLio.Wallet.";

        /// <summary>Called on every change with the item and its new count.</summary>
        public static event Action<InventoryItem, int> itemChangedCallback;

        static Wallet()
        {
            Host.resetHooks += () => itemChangedCallback = null;
        }

        public static int GetItemCount(string id) => PlayerPrefs.GetInt(Prefix + id, 0);

        /// <summary>The item, or null if the player never had it.</summary>
        public static InventoryItem Get(string id) => PlayerPrefs.HasKey(Prefix + id) ? new InventoryItem(id, GetItemCount(id)) : null;

        public static void Gain(string id, int count, string place) => Set(id, GetItemCount(id) + count, "gain " + place);

        /// <summary>Adds every reward package of the shop item.</summary>
        public static void Gain(ShopItem item, string place)
        {
            foreach (ShopItem.Package package in item.rewards)
            {
                Gain(package.itemId, package.count, place);
            }
        }

        /// <summary>Takes count away; false (and nothing taken) when there are too few.</summary>
        public static bool Use(string id, int count, string place)
        {
            int have = GetItemCount(id);
            if (have < count)
            {
                return false;
            }
            Set(id, have - count, "use " + place);
            return true;
        }

        public static void Save() => PlayerPrefs.Save();

        private static void Set(string id, int count, string what)
        {
            PlayerPrefs.SetInt(Prefix + id, count);
            Debug.Log("Wallet: " + id + " = " + count + " (" + what + ")");
            itemChangedCallback?.Invoke(new InventoryItem(id, count), count);
        }
    }
}
