/*
 * Drives a panel that lists the tables of one pack as TableButton children under grid, plus an ad
 * button that plays a rewarded video for coins. Initilize must run first: it caches the buttons,
 * labels them from 1 in child order and wires the ad button. SetData and RefreshSolveState then
 * use that cached array by position. Showing the panel fades it in and starts an ad check, and the
 * check's callback re-enables the ad button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChooseTable : MonoBehaviour
{
    #region class
    public Text billboardName;
    public Transform grid;
    [SerializeField] Button AdButton;
    [SerializeField] Sprite compeleteSprite;
    [SerializeField] Sprite EditSprite;
    [HideInInspector]
    public CanvasGroup group;
    private TableButton[] tableList;
    #endregion
    #region Property
    public bool Activation
    {
        get
        {
            return gameObject.activeSelf;
        }

        set
        {
            gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// Stops any fade still running so a fade-in and a fade-out never overlap. The object is made
    /// active first because a coroutine cannot start on an inactive GameObject, and FadeOut
    /// deactivates it again once it reaches zero.
    /// </summary>
    public void SetActivationFade(bool state)
    {
        StopAllCoroutines();
        Activation = true;
        if (state)
        {
            // The ad button stays disabled until OnCheckAdDone reports a video is available.
            AdButton.interactable = false;
            GameManager.CheckForAd(AddType.VIDEO_PLAY, OnCheckAdDone);
            StartCoroutine(MainData.FadeIn(4, group));
        }
        else
        {
            StartCoroutine(MainData.FadeOut(4, group, GameManager.Ins.DisableIgonrePanel));
        }
    }
    #endregion
    #region CoreMethod
    public void Initilize(GameObject tableButtonPrefab, int buttonCount)
    {
        group = GetComponent<CanvasGroup>();
        group.alpha = 0;
        // Passing true also collects inactive children, so buttons hidden earlier are still found.
        tableList = grid.GetComponentsInChildren<TableButton>(true);
        for (int i = 0; i < tableList.Length; i++)
        {
            // Labels are 1-based: index 0 gets "1".
            string data = Convert.ToString(i + 1);
            tableList[i].Initialize(data);
        }
        AdButton.onClick.AddListener(() =>
        {
            GameManager.ShowAdd(20, OnAdvertiseShown);
        });
        AdButton.GetComponentsInChildren<Text>(true)[0].text = Fa.faConvert("با دیدن ویدئو سکه دریافت کنید !");
    }
    /// <summary>
    /// solveValue[i] goes to button i, and the buttons after the last value are hidden. solveValue
    /// must not be longer than the cached list, or indexing goes out of range.
    /// </summary>
    public void RefreshSolveState(int[] solveValue)
    {
        for (int i = 0; i < solveValue.Length; i++)
        {
            tableList[i].SetState = solveValue[i];
        }
        for (int i = solveValue.Length; i < tableList.Length; i++)
        {
            tableList[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// A null packName keeps the current billboard text. tableId and solveValue are paired by
    /// index. id and tmp are per-iteration locals, so each delegate captures its own table.
    /// RemoveEvents runs first so a reused button does not keep an earlier handler.
    /// </summary>
    public void SetData(string packName, int catIndex, int[] tableId, int[] solveValue, Action<int, string> OnSelect)
    {
        if (packName != null)
        {
            billboardName.text = Fa.faConvert(string.Format("{1} {0}", packName, "مجموعه جدول"));
        }
        for (int i = 0; i < tableId.Length; i++)
        {
            var tmp = tableList[i];
            tmp.RemoveEvents();
            int id = tableId[i];
            tmp.SetData(solveValue[i], delegate
            {
                OnSelect(id, tmp.GetContext);
            });
        }
        for (int i = tableId.Length; i < tableList.Length; i++)
        {
            tableList[i].Activation = false;
        }

    }
    /// <summary>
    /// Any positive award grants a fixed 50 coins, whatever its size. When no further video is
    /// available, the button is disabled and availability is checked again.
    /// </summary>
    void OnAdvertiseShown(bool connected, bool isAvailable, int award)
    {
        if (award > 0)
        {
            GameManager.AddCoin(50);
        }
        if (!isAvailable)
        {
            AdButton.interactable = false;
            GameManager.CheckForAd(AddType.VIDEO_PLAY, OnCheckAdDone);
        }
    }
    void OnCheckAdDone(bool connected, bool isAvailable)
    {
        if (isAvailable)
        {
            AdButton.interactable = true;
        }
    }
    /// <summary>
    /// State 1 gives the edit sprite, 2 gives the complete sprite, and any other value gives null.
    /// </summary>
    private Sprite GetStringState(int state)
    {
        Sprite s = null;
        switch (state)
        {
            case 1:
                s = EditSprite;
                break;
            case 2:
                s = compeleteSprite;
                break;
        }
        return s;
    }
    #endregion
}
