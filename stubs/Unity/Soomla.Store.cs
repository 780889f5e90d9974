// Stand-in for the Soomla store plug-in (Soomla.Store), a billing service: it answers unpaid.
// Every purchase is cancelled, and only a test's own call can give an item a balance.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public abstract class VirtualItem
    {
        public string Name;
        public string Description;
        public string ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }

        public override string ToString()
        {
            return ItemId;
        }
    }

    public class PurchaseWithMarket
    {
        public string ProductId;
        public double Price;

        public PurchaseWithMarket(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseWithMarket PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId)
        {
        }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public VirtualCurrencyPack(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCategory
    {
    }

    public static class SoomlaStore
    {
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.s_Items = storeAssets.GetGoods().Cast<VirtualItem>()
                .Concat(storeAssets.GetCurrencies())
                .Concat(storeAssets.GetCurrencyPacks())
                .ToDictionary(item => item.ItemId);
        }
    }

    public static class StoreInfo
    {
        internal static Dictionary<string, VirtualItem> s_Items = new Dictionary<string, VirtualItem>();

        public static VirtualItem GetItemByItemId(string itemId)
        {
            VirtualItem item;
            if (!s_Items.TryGetValue(itemId, out item))
                throw new KeyNotFoundException("Couldn't find a VirtualItem with itemId: " + itemId);
            return item;
        }
    }

    public static class VirtualGoodsStorage
    {
        /// <summary>
        /// Balances live in memory for this process only. Soomla keeps them in its local storage
        /// across launches.
        /// </summary>
        private static readonly Dictionary<string, int> s_Balances = new Dictionary<string, int>();

        public static int GetBalance(VirtualItem item)
        {
            int balance;
            return s_Balances.TryGetValue(item.ItemId, out balance) ? balance : 0;
        }

        /// <summary>
        /// For the tests alone: nothing in the program can pay.
        /// </summary>
        internal static void SetBalance(VirtualItem item, int balance)
        {
            s_Balances[item.ItemId] = balance;
        }
    }

    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static Action<string> OnUnexpectedErrorInStore;
    }

    public static class StoreInventory
    {
        /// <summary>
        /// Always answers unpaid.
        /// </summary>
        public static void BuyItem(string itemId)
        {
            // Raises OnMarketPurchaseCancelled at once for every item. Soomla's BuyItem starts a
            // market purchase and raises OnMarketPurchase when it succeeds.
            var item = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId);
            if (StoreEvents.OnMarketPurchaseCancelled != null)
                StoreEvents.OnMarketPurchaseCancelled(item);
        }
    }
}
