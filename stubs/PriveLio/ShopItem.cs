// Stand-in for the publisher's SDK store item: a priced product and the items it gives.
namespace PriveLio.Store
{
    /// <summary>A product of the shop.</summary>
    public class ShopItem
    {
        /// <summary>Items given by a product.</summary>
        public class Package
        {
            public string itemId;
            public int count;
        }

        public string id;
        public bool consumable;
        public Package[] rewards;
        public string price;
        public string priceId;

        /// <summary>The plain price, e.g. "0.99".</summary>
        public string GetPrice() => price;

        /// <summary>The store's product id, e.g. "price.100coins".</summary>
        public string GetPriceID() => priceId;
    }
}
