/*
 * Holds serializable descriptions of coins and coin packs that convert into Soomla store items.
 * PurchaseLogic hands those items to the store as IStoreAssets. StorEventHandler relays market
 * purchase and cancel events to two static actions. A StorEventHandler must be constructed before
 * any event is heard, and the static actions must be set to receive them.
 */
using System;
using Soomla.Store;

namespace PurchaseUtillity
{
    [Serializable]
    public class CurrencyObj
    {
        public string name;
        public string description;
        public string itemId;

        public VirtualCurrency ConvertToVirtualCurrency()
        {
            return new VirtualCurrency(name, description, itemId);
        }
    }

    /// <summary>
    /// A coin pack of the market; price is in toman.
    /// </summary>
    [Serializable]
    public class CurrencyPackObj
    {
        public string name;
        public string description;
        public string itemId;
        public int packCurrnecyAmount;
        public string currencyItemId;
        public int price;

        public VirtualCurrencyPack ConvetToVirtualCurrencyPack()
        {
            return new VirtualCurrencyPack(name, description, itemId, packCurrnecyAmount, currencyItemId, price);
        }
    }

    public class PurchaseLogic : IStoreAssets
    {
        private VirtualCurrency[] currencies;
        private VirtualCurrencyPack[] packs;

        public PurchaseLogic(VirtualCurrency[] currencies, VirtualCurrencyPack[] packs)
        {
            this.currencies = currencies;
            this.packs = packs;
        }

        /// <summary>
        /// The arrays are returned as given to the constructor.
        /// </summary>
        public VirtualCurrency[] GetCurrencies()
        {
            return currencies;
        }

        public VirtualCurrencyPack[] GetCurrencyPacks()
        {
            return packs;
        }
    }

    /// <summary>
    /// Forwards the market's answers to the static actions. Only the last handler made stays
    /// subscribed, so a purchase is reported once.
    /// </summary>
    public class StorEventHandler
    {
        public static Action<string> OnPurchaseDone;
        public static Action OnPurchaseCancle;
        private static StorEventHandler current;

        public StorEventHandler()
        {
            if (current != null)
            {
                // The earlier instance's own methods are removed, so exactly the delegates it
                // added are unsubscribed.
                StoreEvents.OnMarketPurchase -= current.OnMarketPurchase;
                StoreEvents.OnMarketPurchaseCancelled -= current.OnMarketPurchaseCancelled;
            }
            current = this;
            StoreEvents.OnMarketPurchase += OnMarketPurchase;
            StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
        }

        private void OnMarketPurchase(string itemId)
        {
            if (OnPurchaseDone != null)
                OnPurchaseDone(itemId);
        }

        private void OnMarketPurchaseCancelled(string itemId)
        {
            // The cancelled item's id is dropped; listeners only learn that a purchase was
            // cancelled.
            if (OnPurchaseCancle != null)
                OnPurchaseCancle();
        }
    }
}
