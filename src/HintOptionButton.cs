using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One hint level in the hint menu: shows its price until it is bought, then the bought mark.
/// </summary>
public class HintOptionButton : MonoBehaviour
{
    [SerializeField]
    private Text moneyText;
    [SerializeField]
    private GameObject openMark;

    public string MoneyText
    {
        set { moneyText.text = value; }
    }

    public void OpenHint()
    {
        moneyText.gameObject.SetActive(false);
        openMark.SetActive(true);
    }

    public void CloseHint()
    {
        moneyText.gameObject.SetActive(true);
        openMark.SetActive(false);
    }
}
