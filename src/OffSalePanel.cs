/*
 * Badge that shows a discount percentage and price at a world position. Initilize must run before
 * Position is set, since it caches the transform; it also hides the badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class OffSalePanel : MonoBehaviour {

    [SerializeField]
    private Text precentText;
    [SerializeField]
    private Text priceText;

    public bool Activation
    {
        set { gameObject.SetActive(value); }
    }

    public string SetPrecentText
    {
       set { precentText.text = value; }
    }
    public string SetPriceText
    {
        set { priceText.text = value; }
    }

    private Transform transformRef;
    public Vector3 Position
    {
        set { this.transformRef.position = value; }
    }

    public void Initilize()
    {
        this.transformRef = transform;
        Activation = false;
    }

}
