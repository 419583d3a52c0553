/*
 * Builds one CategoryButton per pack from the pack data, saved states and table counts, and wires
 * each button to a buy prompt or to GameManager's table list. Buying runs OnBuyClick, then
 * ChangeCategoryState, which pays, records the unlock and animates the button open. RefreshButton
 * and ResetTabCategory keep the solved/total text current, and BackgroundGiftCheck offers the gift
 * popup. Initialize must run before the others, since they index the catButtonList, packs and
 * tableCounts it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The pack list of the main menu: one CategoryButton a pack, in pack order. State 0 is locked,
/// 10 open and 20 complete.
/// </summary>
public class MainMenu : MonoBehaviour
{
    #region Class
    [HideInInspector]
    public CanvasGroup group;
    [HideInInspector]
    public CategoryButton[] catButtonList;
    [SerializeField]
    private Transform listContent;
    [SerializeField]
    private ScrollRect packScroll;
    [SerializeField]
    private Sprite lockedSprite;
    [SerializeField]
    private Sprite openSprite;
    [SerializeField]
    private Sprite completeSprite;
    [SerializeField]
    private int giftCoin = 200;

    private GamepalyData.PackData[] packs;
    private int[] tableCounts;
    #endregion

    #region CoreMethod
    /// <summary>
    /// states must hold every pack name, because it is indexed directly and a missing name throws.
    /// tableCounts is read by pack index, so it must be at least as long as packs.
    /// </summary>
    public void Initialize(GamepalyData.PackData[] packs, Dictionary<string, GamepalyData.PackState> states, int[] tableCounts, GameObject categoryButtonPrefab)
    {
        group = GetComponent<CanvasGroup>();
        this.packs = packs;
        this.tableCounts = tableCounts;
        catButtonList = new CategoryButton[packs.Length];
        for (int i = 0; i < packs.Length; i++)
        {
            GameObject obj = Instantiate(categoryButtonPrefab);
            obj.transform.SetParent(listContent, false);
            obj.SetActive(true);
            CategoryButton button = obj.GetComponent<CategoryButton>();
            catButtonList[i] = button;

            // Copied per pass so each click keeps its own pack.
            int index = i;
            string name = packs[i].name;
            GamepalyData.PackState state = states[name];
            string description = GetDescription(state.solvedTableCount, tableCounts[i]);
            // State 0 shows the locked button, 20 the complete one, and any other value, 10
            // included, the open one.
            switch (state.stateValue)
            {
                case 0:
                    UnityAction click = null;
                    // A negative CoinCost leaves the click null, so that locked pack cannot be
                    // bought from this button.
                    if (packs[i].CoinCost >= 0)
                    {
                        click = () => OnBuyClick(index, name, button);
                    }
                    button.SetData(name.faConvert(), packs[i].CoinCost, Convert.ToString(packs[i].StarCost), description, lockedSprite, click);
                    break;
                case 20:
                    button.SetData(name.faConvert(), description, completeSprite, () => GameManager.Ins.ShowTableList(index, name));
                    break;
                default:
                    button.SetData(name.faConvert(), description, openSprite, () => GameManager.Ins.ShowTableList(index, name));
                    break;
            }
        }
    }

    public void SetNewBadge(GameObject badgePrefab, int[] packIndexes)
    {
        if (packIndexes == null)
            return;
        for (int i = 0; i < packIndexes.Length; i++)
        {
            int index = packIndexes[i];
            // Out-of-range indexes are skipped rather than thrown.
            if (index < 0 || index >= catButtonList.Length)
                continue;
            GameObject badge = Instantiate(badgePrefab);
            badge.transform.SetParent(catButtonList[index].transform, false);
            badge.SetActive(true);
        }
    }

    /// <summary>
    /// With bought, the cost is paid and the pack recorded as open here; the automatic unlocks of
    /// GameManager have already changed the save and call this with bought false.
    /// </summary>
    public void ChangeCategoryState(int i, string name, CategoryButton button, bool bought)
    {
        if (bought)
        {
            // The amount paid comes from GameManager.GetPackCost, not from the packs[i].CoinCost
            // shown on the button.
            MainData.RemoveCoin(GameManager.GetPackCost(i));
            GameManager.UnlockCategory(name);
            GameManager.Ins.RefreshHUD();
        }
        // Stays set until the unlock animation ends and calls DisableIgonrePanel.
        GameManager.Ins.IgnorePanelState = true;
        SoundManager.Ins.PlayUnlockPack();
        button.SetDataByAnimation(name.faConvert(), openSprite, () => GameManager.Ins.ShowTableList(i, name), GameManager.Ins.DisableIgonrePanel);
    }

    /// <summary>
    /// Returns the completion effect when this count completes the pack, otherwise null.
    /// </summary>
    public Action RefreshButton(int solvedCount, int tableCount, int i, Action onDone)
    {
        catButtonList[i].SetDescriptionText = GetDescription(solvedCount, tableCount);
        // For example, 12 solved of 12 returns the effect and 11 of 12 returns null; the caller
        // decides when to run it.
        if (solvedCount == tableCount)
        {
            return () => catButtonList[i].ChangeStateSpriteByAnimation(completeSprite, onDone);
        }
        return null;
    }

    public void ResetTabVerticalHeight()
    {
        packScroll.verticalNormalizedPosition = 1;
    }

    public void ResetTabCategory()
    {
        Dictionary<string, GamepalyData.PackState> states = GameManager.saveData.GetPackState();
        for (int i = 0; i < catButtonList.Length; i++)
        {
            GamepalyData.PackState state = null;
            // Packs missing from the save keep their current text.
            if (states.TryGetValue(packs[i].name, out state))
            {
                catButtonList[i].SetDescriptionText = GetDescription(state.solvedTableCount, tableCounts[i]);
            }
        }
    }

    /// <summary>
    /// The rate-the-game popup; yes gives the gift coins, once.
    /// </summary>
    public void BackgroundGiftCheck()
    {
        PopUp popup = GameManager.Ins.GetPopupMenu();
        string message = Fa.faConvert(string.Format("آیا مایل هستید به بازی امتیاز دهید و {0} سکه هدیه بگیرید؟", giftCoin));
        popup.SetData(message, true, true);
        popup.SetYesData(null, () =>
        {
            // Checked inside the action, so a tap after the gift has been used gives no coins.
            if (MainData.GetGiftState())
            {
                GameManager.AddCoin(giftCoin);
                MainData.UseGift();
                GameManager.Ins.CoinReciveEffect();
            }
            // Unlike the no path, yes does not call ClosePopup here; only the blur is cleared.
            GameManager.Ins.blurBackground = false;
        });
        popup.SetNoData(null, () => ClosePopup(popup));
    }
    #endregion

    private void OnBuyClick(int i, string name, CategoryButton button)
    {
        // The cost is read once when the prompt opens, and the same value is both shown and
        // checked.
        int cost = GameManager.GetPackCost(i);
        PopUp popup = GameManager.Ins.GetPopupMenu();
        string message = Fa.faConvert(string.Format("آیا می خواهید این مجموعه را با {0} سکه باز کنید؟", cost));
        popup.SetData(message, true, true);
        popup.SetYesData(null, () =>
        {
            // Coins are compared when yes is pressed, not when the popup opens.
            if (MainData.GetCoinCount >= cost)
            {
                GameManager.Ins.blurBackground = false;
                ChangeCategoryState(i, name, button, true);
            }
            else
            {
                // The yes button hides the popup after this action, so the buy popup, which
                // reuses it, opens on the next frame.
                string buyMessage = Fa.faConvert("شما سکه کافی برای باز کردن این مجموعه را ندارید") + Environment.NewLine + Fa.faConvert("آیا مایل به خرید سکه هستید؟");
                GameManager.Ins.StartCoroutine(MainData.DelayAction(0, () => GameManager.Ins.ShowBuyPopup(buyMessage, group)));
            }
        });
        popup.SetNoData(null, () => ClosePopup(popup));
    }

    private void ClosePopup(PopUp popup)
    {
        popup.Activation = false;
        GameManager.Ins.blurBackground = false;
        SoundManager.Ins.PlayPopupClick();
    }

    private string GetDescription(int solvedCount, int tableCount)
    {
        // Gives text such as 3/10.
        return string.Format("{0}/{1}", solvedCount, tableCount);
    }
}
