/*
 * Runs the coin shop panel: it builds currency and pack assets from the PurchaseData resource,
 * starts the Soomla store and wires each child PurchaseItem to OnPurchaseItem. A buy sets
 * IsPurchasing, starts the billing service and calls StoreInventory.BuyItem; the static store
 * callbacks then credit coins in OnPurchaseDone or only clear the flag in OnCancle. The panel
 * fades by driving CanvasGroup alpha and scale together, and the discount methods place
 * OffSalePanel badges over matching pack buttons. Initilize must run before any other method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PurchaseManager : MonoBehaviour
{
    public Text log;
    [SerializeField]
    private OffSalePanel[] offSaleEffect;

    private PurchaseItem[] purchaseItem;
    /// <summary>
    /// Maps item id to the pack amount as text with three characters appended; OnPurchaseDone
    /// strips them, so 500 is kept as "500qlf" and read back as 500.
    /// </summary>
    private Dictionary<string, string> itemIdToAmount;
    private CanvasGroup group;
    private PurchaseUtillity.StorEventHandler handler;
    public float fadeSpeed = 4;
    /// <summary>
    /// True from a buy attempt until ResetPruchase clears it, after a done, cancel or exception
    /// path.
    /// </summary>
    public static bool IsPurchasing {get;private set;}

    public void Initilize()
    {
        this.log.text += Environment.NewLine + "initilize purchase";
        PurchaseData data = Resources.Load<PurchaseData>("PurchaseData");
        PurchaseUtillity.StorEventHandler.OnPurchaseDone = OnPurchaseDone;
        IsPurchasing = false;
        PurchaseUtillity.StorEventHandler.OnPurchaseCancle = OnCancle;
        handler = new PurchaseUtillity.StorEventHandler();
        var currencyAssets = data.coinCurrency.Select(tmp => tmp.ConvertToVirtualCurrency()).ToArray();
        // Created before the pack conversion below, because GetVirtualPack adds to it; ToArray
        // runs that conversion for every pack at once, and two packs with the same itemId make Add
        // throw.
        itemIdToAmount = new Dictionary<string, string>(data.coinPack.Length);
        var packAssets = data.coinPack.Select(tmp => GetVirtualPack(tmp)).ToArray();

        SoomlaStore.Initialize(new PurchaseUtillity.PurchaseLogic(currencyAssets,packAssets));

        for (int i = 0; i < offSaleEffect.Length;i++)
        {
            this.offSaleEffect[i].Initilize();
        }

        // Child items are matched to data.coinPack by index, so there must be at least as many
        // children as packs, in the same order.
        this.purchaseItem = this.GetComponentsInChildren<PurchaseItem>();
        for (int i = 0; i < data.coinPack.Length; i++)
        {
            string amount = System.Convert.ToString(data.GetPackAmount(i));
            purchaseItem[i].Initilize(data.coinPack[i].itemId, amount,data.GetPackCost(i),
            delegate (string id) { this.OnPurchaseItem(id); });
        }
        this.group = this.GetComponent<CanvasGroup>();
        transform.localScale = Vector3.zero;
        this.group.alpha = 0;
        Activation = false;
    }
    private VirtualCurrencyPack GetVirtualPack(PurchaseUtillity.CurrencyPackObj pack)
    {
        this.itemIdToAmount
            .Add(pack.itemId,System.Convert.ToString(pack.packCurrnecyAmount) + "qlf");
        return pack.ConvetToVirtualCurrencyPack();
    }
    public bool Activation { get { return this.gameObject.activeSelf; } private set { this.gameObject.SetActive(value); } }

    public void Enable(bool fadeState)
    {
        this.gameObject.SetActive(true);
        // A fade blocks input and sets IgnorePanelState until FadeIn ends; without one the panel
        // is only activated and keeps its current alpha and scale.
        if (fadeState)
        {
            GameManager.Ins.IgnorePanelState = true;
            group.interactable = false;
            StartCoroutine(FadeIn());
        }            
    }

    public void OnPurchaseDone(string itemId)
    {
        string setGoldName;
        this.itemIdToAmount.TryGetValue(itemId, out setGoldName);
        int setGold = System.Convert.ToInt32(setGoldName.Substring(0, setGoldName.Length - 3));
        GameManager.AddCoin(setGold);
        SoomlaStore.StopIabServiceInBg();
        // The reset runs on GameManager.Ins, so it does not depend on this panel being active.
        GameManager.Ins.StartCoroutine(this.ResetPruchase());
    }

    public void OnCancle()
    {
        GameManager.Ins.StartCoroutine(this.ResetPruchase());
    }
    public void OnPurchaseItem(string itemId)
    {
        // After a successful call the billing service stays on until OnPurchaseDone stops it; the
        // catch stops it at once.
        SoomlaStore.StartIabServiceInBg();
        try
        {
            IsPurchasing = true;
            Debug.Log("Buy : " + itemId); 
            StoreInventory.BuyItem(itemId);
        }
        catch(Exception exc)
        {
            GameManager.Ins.StartCoroutine(this.ResetPruchase());
            Debug.LogError(exc.ToString());
            SoomlaStore.StopIabServiceInBg();
        }
    }
    
    public IEnumerator FadeOff()
    {
        GameManager.Ins.IgnorePanelState = true;
		var T = transform;
		// Starts from the current alpha: at fadeSpeed 4 and 60 frames per second each frame takes
		// about 0.067 off, so from 1 the loop ends in about 14 frames.
		float time = group.alpha;
		T.localScale = new Vector3(time, time, 1);
        while (time > 0.1f)
        {
            yield return null;
            group.alpha = time;
            time -= (Time.deltaTime * fadeSpeed);
            T.localScale = new Vector3(time, time, 1);
        }
        group.alpha = 0;
        T.localScale = new Vector3(0, 0, 1);
        Activation = false;
        GameManager.Ins.DisableIgonrePanel();
    }
    private IEnumerator FadeIn()
    {
        // From 0 at fadeSpeed 4 and 60 frames per second this takes about 15 frames, then snaps to
        // full alpha and scale and enables input.
        float time = group.alpha;
        var T = transform;
        T.localScale = new Vector3(time, time, 1);
        while (time < 1)
        {
            yield return null;
            group.alpha = time;
            time += Time.deltaTime * fadeSpeed;
            T.localScale = new Vector3(time, time, 1);
        }
        group.alpha = 1;
        T.localScale = new Vector3(1, 1, 1);
        group.interactable = true;
        GameManager.Ins.DisableIgonrePanel();
    }

    public void ApplyMultiOffSell(string[] packCode, int[] precentage)
    {
        // Full scale comes first because badge positions are read from the items' world positions,
        // which collapse onto the panel while it is scaled to zero; the scale goes back to zero at
        // the end if the panel is hidden.
        transform.localScale = Vector3.one;
        for (int i = 0; i < offSaleEffect.Length; i++)
        {
            offSaleEffect[i].Activation = false;
        }
        for (int i = 0; i < packCode.Length; i++)
        {
            for (int j = 0; j < this.purchaseItem.Length; j++)
            {
                if (this.purchaseItem[j].ItemId == packCode[i])
                {
                    // Badge j serves item j, so offSaleEffect needs an entry at every item index
                    // that can be discounted; codes with no matching item are skipped.
                    offSaleEffect[j].Activation = true;
                    offSaleEffect[j].Position = purchaseItem[j].Position;
                    // Price 10000 at 20 percent gives 10000 × 0.8 = 8000; the cast drops any
                    // fraction.
                    int offSellPrice = (int)(purchaseItem[j].Price * ((100 - precentage[i])/100f));
                    offSaleEffect[j].SetPriceText =
                       string.Format("{1}{0}", offSellPrice, "تومان".faConvert());
                    offSaleEffect[j].SetPrecentText =
                       string.Format("{0}%", precentage[i]);

                }
            }
        }
        if (!Activation)
        {
            transform.localScale = Vector3.zero;
        }
    }
    public void ApplySellPack(string packId)
    {
        for (int i = 0; i < this.purchaseItem.Length; i++)
        {
            if (this.purchaseItem[i].ItemId == packId)
            {
                // Only the first badge is used and other badges keep their state; price and
                // percent come from the item's own fields.
                offSaleEffect[0].Activation = true;
                transform.localScale = Vector3.one;
                offSaleEffect[0].Position = purchaseItem[i].Position;
                if (!Activation)
                {
                    transform.localScale = Vector3.zero;
                }
                offSaleEffect[0].SetPriceText =
                   string.Format("{1}{0}", this.purchaseItem[i].OffSellPrice, "تومان".faConvert());
                offSaleEffect[0].SetPrecentText =
                   this.purchaseItem[i].precent;

            }
        }
    }
    private IEnumerator ResetPruchase()
    {
        yield return new WaitForFixedUpdate();
        IsPurchasing = false;
    }
    public void OffSellPackClick(string packId)
    {
        OnPurchaseItem(packId);
    }
}
