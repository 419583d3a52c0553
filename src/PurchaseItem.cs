/*
 * One pack button in the shop: Initilize stores the pack's id and price and binds the button to
 * report the id.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour
{
    /// <summary>
    /// Not set by this class; PurchaseManager.ApplySellPack reads them to fill the discount badge.
    /// </summary>
    public int OffSellPrice;
    public string precent;

    [SerializeField]
    private Button commit;
    [SerializeField]
    private Transform offPivot;

    public string ItemId { get; private set; }
    public int Price { get; private set; }

    public Vector3 Position
    {
        get { return this.offPivot.position; }
    }

	public void Initilize(string itemId, string amount, int cost, UnityAction<string> onCommit)
    {
        ItemId = itemId;
        this.Price = cost;
        // Each call adds another listener and keeps the earlier ones.
        this.commit.onClick.AddListener
            (delegate { onCommit(this.ItemId);});
    }
}
