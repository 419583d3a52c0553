// Stand-in for the Soomla store plug-in (Cafe Bazaar billing): the market answers every purchase
// unpaid (cancelled), unless a test has called StoreInventory.PayNextPurchase.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        VirtualCurrency[] GetCurrencies();
        VirtualCurrencyPack[] GetCurrencyPacks();
    }

    public class VirtualCurrency
    {
        public string Name, Description, ItemId;

        public VirtualCurrency(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }
    }

    public class VirtualCurrencyPack
    {
        public string Name, Description, ItemId, CurrencyItemId;
        public int CurrencyAmount;
        public double Price;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, double price)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
            Price = price;
        }
    }

    public static class SoomlaStore
    {
        internal static HashSet<string> items;
        internal static bool iabServiceStarted;

        public static void Initialize(IStoreAssets assets)
        {
            var known = new HashSet<string>();
            foreach (var currency in assets.GetCurrencies() ?? new VirtualCurrency[0])
                known.Add(currency.ItemId);
            foreach (var pack in assets.GetCurrencyPacks() ?? new VirtualCurrencyPack[0])
                known.Add(pack.ItemId);
            items = known;
        }

        public static void StartIabServiceInBg() => iabServiceStarted = true;

        public static void StopIabServiceInBg() => iabServiceStarted = false;
    }

    public static class StoreEvents
    {
        public static event Action<string> OnMarketPurchase;
        public static event Action<string> OnMarketPurchaseCancelled;

        internal static void Answer(string itemId, bool paid)
        {
            var handler = paid ? OnMarketPurchase : OnMarketPurchaseCancelled;
            handler?.Invoke(itemId);
        }
    }

    public static class StoreInventory
    {
        private static bool payNext;

        public static void BuyItem(string itemId)
        {
            if (SoomlaStore.items == null)
                throw new InvalidOperationException("The store is not initialized.");
            if (itemId == null || !SoomlaStore.items.Contains(itemId))
                throw new InvalidOperationException("Unknown item: " + itemId);
            bool paid = payNext;
            payNext = false;
            // The purchase is answered at once, inside this call, through StoreEvents. The real
            // plug-in hands the purchase to the market and reports the result later.
            StoreEvents.Answer(itemId, paid);
        }

        public static void PayNextPurchase() => payNext = true;
    }
}
