using UnityEngine;

/// <summary>
/// Asset with the market's coin currency and coin packs.
/// </summary>
public class PurchaseData : ScriptableObject
{
    public PurchaseUtillity.CurrencyObj[] coinCurrency;
    public PurchaseUtillity.CurrencyPackObj[] coinPack;

    public int GetPackAmount(int index)
    {
        return coinPack[index].packCurrnecyAmount;
    }

    /// <summary>
    /// The pack's price in toman.
    /// </summary>
    public int GetPackCost(int index)
    {
        return coinPack[index].price;
    }
}
