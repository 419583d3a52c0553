/*
 * Drives the hint panel, a drop list of clues where opening an entry moves a three-button hint
 * menu under it, scrolls the list and animates the menu open. A hint button either replays a hint
 * already bought, for free, or, when coins allow, buys it. Buying raises that question's level in
 * the shared hintStatus array and charges through Gameplay. Hint text is built from
 * Gameplay.BakedAnswer, laid out left to right when the answer starts with a character up to code
 * 256 and right to left otherwise. Initilize must run before SetData, and SetData before any drop
 * entry opens.
 */
using System.Collections;
using UnityEngine;
using System;
using UnityEngine.UI;

public class HintManager : MonoBehaviour
{
  
    public CanvasGroup Group { get; private set; }
    public VerticalLayoutGroup hintOptionMenu;
    /// <summary>
    /// Set in the inspector; Initilize shows these prices and then stores each one lowered by
    /// costOffset, so they are read back through GetHintCost.
    /// </summary>
    public int[] hintCost = new int[3];
    private Gameplay game;
    /// <summary>
    /// Per question, how many hints (0 to 3) have been bought; it is the array passed to SetData
    /// and is changed in place on purchase.
    /// </summary>
    private short[] hintStatus;
    public int hintOptionSpeed = 10;
    public int hintOptionSpace = 180;

    private const int costOffset = 8654;
    private DropControl dropControl;
    private HintOptionButton[] hintButton;


    private int selectedQuestion;
    private int openValue;

    public bool Activation
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            // Every show or hide collapses and hides the option menu, resets the drop list and
            // scrolls it to the top, since 1 is the top of a vertical ScrollRect.
            gameObject.SetActive(value);
            hintOptionMenu.spacing = 0;
            hintOptionMenu.gameObject.SetActive(false);
            dropControl.Reset();
            GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 1f;
        }
    }

    #region Initilize
    /// <summary>
    /// Wires the drop list's open and close callbacks, adds click listeners to the hint buttons and
    /// writes their prices. The menu needs at least as many HintOptionButton children as hintCost
    /// has entries.
    /// </summary>
    public void Initilize(Gameplay game)
    {
        this.game = game;
        Group = GetComponent<CanvasGroup>();
        Group.alpha = 0f;
        dropControl = GetComponentInChildren<DropControl>();
        dropControl.Initialize();
        dropControl.OnOpen = OnDropButtonClick;
        dropControl.OnClose = OnDropButtonClose;
        InitialHintOption();

        hintButton = hintOptionMenu.GetComponentsInChildren<HintOptionButton>();
        for (int i = 0; i < hintCost.Length; i++)
        {
            hintButton[i].MoneyText = game.IntToText(hintCost[i]);
            hintCost[i] -= costOffset;
        }
        hintOptionMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each clue goes through Fa.faConvert before it is passed, with solveState, to the drop list.
    /// </summary>
    public void SetData(string[] clue, short[] hintStatus, bool[] solveState)
    {
        string[] clean = new string[clue.Length];
        this.hintStatus = hintStatus;
        for (int i = 0; i < clue.Length; i++)
            clean[i] = Fa.faConvert(clue[i]);
        dropControl.SetData(clean, solveState);
    }

    #region Drop Event
    /// <summary>
    /// The scroll target is clickedId / (buttonCount - 1), so with 7 entries index 3 gives 0.5 and
    /// index 6 gives 1. Bought hints open and the rest close, so a level of 2 opens buttons 0 and 1
    /// and closes 2. The menu then becomes the first child of the clicked entry's container and its
    /// spacing animates open.
    /// </summary>
    public void OnDropButtonClick(Button clicked, int clickedId)
    {
        hintOptionMenu.gameObject.SetActive(true);
        StopAllCoroutines();
        float point = (1f / (dropControl.buttonCount - 1)) * clickedId;
        StartCoroutine(ScrollScreen(point));
        selectedQuestion = clickedId;
        SetOptionbuttonState(hintStatus[clickedId]);
        hintOptionMenu.transform.SetParent(clicked.transform.parent, false);
        hintOptionMenu.GetComponent<RectTransform>().SetSiblingIndex(0);
        hintOptionMenu.transform.localPosition = Vector3.zero;
        hintOptionMenu.spacing = 0;
        for (int i = 0; i < hintStatus[clickedId]; i++)
            hintButton[i].OpenHint();
        StartCoroutine(hintAnimate(hintOptionMenu, 1, hintOptionSpeed));
    }

    private IEnumerator ScrollScreen(float targetValue)
    {
        ScrollRect T = GetComponentInChildren<ScrollRect>();

        // Flips the target because normalized position 1 is the top; at 4 units per second,
        // crossing the whole list takes a quarter second.
        targetValue = 1f - targetValue;
        while (Mathf.Abs(T.verticalNormalizedPosition - targetValue) > 0.0001f)
        {
            T.verticalNormalizedPosition = Mathf.MoveTowards(T.verticalNormalizedPosition, targetValue, Time.deltaTime * 4f);
            yield return null;
        }
        T.verticalNormalizedPosition = targetValue;
    }

    private void SetOptionbuttonState(int hintValue)
    {
        for (int i = hintValue; i < hintButton.Length; i++)
            hintButton[i].CloseHint();
    }

    public void OnDropButtonClose(Button clicked)
    {
        StopAllCoroutines();
        StartCoroutine(hintAnimate(hintOptionMenu, 0, hintOptionSpeed * 2));
    }

    /// <summary>
    /// Animates spacing toward hintOptionSpace times openValue (180 by default, or 0) and keeps the
    /// top padding 70 above the spacing each frame. The loop compares the truncated spacing, and
    /// moving toward target + 0.25 lets truncation land on the target from either side: 180.25
    /// truncates to 180 and 0.25 to 0. Closing hides the menu at the end.
    /// </summary>
    private IEnumerator hintAnimate(VerticalLayoutGroup group, int openValue, float speed)
    {
        int targetValue = hintOptionSpace * openValue;
        while (targetValue != (int)group.spacing)
        {
            group.padding = new RectOffset(group.padding.left, group.padding.right, ((int)group.spacing) + 70, group.padding.bottom);
            group.spacing = Mathf.MoveTowards(group.spacing, targetValue + 0.25f, Time.deltaTime * speed * 5);
            yield return null;
        }

        if (openValue == 0)
            hintOptionMenu.gameObject.SetActive(false);
    }

    private void InitialHintOption()
    {
        Button[] buttons = hintOptionMenu.GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons.Length; i++)
        {
            Text end = buttons[i].gameObject.GetComponentInChildren<Text>();
            end.text = Fa.faConvert(end.text);
            // Copied on each pass so every listener keeps its own 1-based hint id.
            int hintId = i + 1;
            buttons[i].onClick.AddListener(() => { OnHintSelect(hintId); });
        }
    }

    /// <summary>
    /// hintId 1 reveals the first letter, 2 the first two and 3 the whole word; any other id gives
    /// an empty string.
    /// </summary>
    private string HintProcess(int hintId)
    {
        string hint = string.Empty;
        if (game.BakedAnswer[selectedQuestion][0] > 256)
        {
            switch (hintId)
            {
                case 1: hint = ShowFirstWordPersian(); break;

                case 2: hint = ShowFirstBlockPersian(); break;

                case 3: hint = ShowFullWordPesian(); break;
            }
        }
        else
        {
            switch (hintId)
            {
                case 1: hint = ShowFirstWordEN(); break;

                case 2: hint = ShowFirstBlockEN(); break;

                case 3: hint = ShowFullWordEN(); break;
            }
        }
        return hint;
    }
    #region ShowFullWord
    /// <summary>
    /// Puts a space before each letter, so "abc" becomes " a b c".
    /// </summary>
    private string ShowFullWordEN()
    {
        string answer = game.BakedAnswer[selectedQuestion];
        char[] _temp = new char[answer.Length * 2];
        for (int i = answer.Length - 1; i >= 0; --i)
        {
            _temp[(i * 2) + 1] = answer[i];
            _temp[(i * 2) + 0] = ' ';
        }
        return new string(_temp);
    }
    #endregion

    #region ShowHalfOfWord

    /// <summary>
    /// For "abcd" gives "a b - - ": two slots per letter, with dashes for hidden letters.
    /// </summary>
    private string ShowFirstBlockEN()
    {
        int length = game.BakedAnswer[selectedQuestion].Length;
        char[] _temp = new char[length * 2];
        // Every letter gets a slot; index 2 is then filled with the second letter, so this needs an
        // answer of at least two letters.
        for (int i = 0; i < _temp.Length; i += 2)
        {
            _temp[i] = '-';
            _temp[i + 1] = ' ';
        }
        _temp[0] = game.BakedAnswer[selectedQuestion][0];
        _temp[2] = game.BakedAnswer[selectedQuestion][1];
        return new string(_temp);
    }
    #endregion

    #region ShowFirstWord
    /// <summary>
    /// For "abcd" gives "a - - - ".
    /// </summary>
    private string ShowFirstWordEN()
    {
        int length = game.BakedAnswer[selectedQuestion].Length;
        char[] _temp = new char[length * 2];
        for (int i = 0; i < _temp.Length; i += 2)
        {
            _temp[i] = '-';
            _temp[i + 1] = ' ';
        }
        _temp[0] = game.BakedAnswer[selectedQuestion][0];
        return new string(_temp);
    }
    #endregion

    #endregion

 

    private void OnHintSelect(int hintId)
    {
        // A hint id at or below the question's level was bought before and is shown free; at level
        // 1, hint 1 is free and hint 2 costs. Otherwise the hint is bought only if coins minus its
        // cost is zero or more, and the level jumps straight to hintId, so buying hint 3 at level
        // 1 also opens hint 2 later. With too few coins, the buy-coin popup opens.
        if (hintId < hintStatus[selectedQuestion] + 1)
        {
            string hint = HintProcess(hintId);
            game.ApplyHint(hint);
        }
        else
        {           
            int totalCoin = game.CoinAmount - GetHintCost(hintId - 1);
            if (totalCoin > -1)
            {
                string hint = HintProcess(hintId);
                hintStatus[selectedQuestion] = ( short )hintId;
                game.ApplyHint(hint);
                game.BuyHint(hintId, selectedQuestion, GetHintCost(hintId - 1));
            }
            else
            {
                string message = Fa.faConvert("شما سکه کافی برای استفاده از راهنما را ندارید") + Environment.NewLine + Fa.faConvert("آیا مایل به خرید سکه هستید؟");
                game.ShowBuyCoinPopup(message);
            }
        }
    }

    /// <summary>
    /// Adds back the offset subtracted in Initilize; index is hintId - 1.
    /// </summary>
    private int GetHintCost(int index)
    {
        return hintCost[index] + costOffset;
    }

    #region Show Persian
    /// <summary>
    /// Right-to-left layout: dashes fill the front and the first letter goes in the second-to-last
    /// slot, so for a four-letter answer slots 0 to 5 hold dashes and spaces and slot 6 holds the
    /// first letter.
    /// </summary>
    private string ShowFirstWordPersian()
    {
        int length = game.BakedAnswer[selectedQuestion].Length;
        char[] _temp = new char[length * 2];
        for (int i = 0; i < _temp.Length - 2; i += 2)
        {
            _temp[i] = '-';
            _temp[i + 1] = ' ';
        }
        _temp[_temp.Length - 2] = game.BakedAnswer[selectedQuestion][0];
        return new string(_temp);
    }

    /// <summary>
    /// Like ShowFirstWordPersian, but the second letter also goes two slots before the first, over
    /// the last dash; the answer needs at least two letters.
    /// </summary>
    private string ShowFirstBlockPersian()
    {
        int length = game.BakedAnswer[selectedQuestion].Length;
        char[] _temp = new char[length * 2];
        for (int i = 0; i < _temp.Length - 3; i += 2)
        {
            _temp[i] = '-';
            _temp[i + 1] = ' ';
        }
        _temp[_temp.Length - 2] = game.BakedAnswer[selectedQuestion][0];
        _temp[_temp.Length - 4] = game.BakedAnswer[selectedQuestion][1];
        return new string(_temp);
    }

    /// <summary>
    /// Builds the same spaced string as ShowFullWordEN, then reverses the whole array, so "abc"
    /// becomes "c b a ".
    /// </summary>
    private string ShowFullWordPesian()
    {
        string answer = game.BakedAnswer[selectedQuestion];
        char[] _temp = new char[answer.Length * 2];
        for (int i = answer.Length - 1; i >= 0; --i)
        {
            _temp[(i * 2) + 1] = answer[i];
            _temp[(i * 2) + 0] = ' ';
        }
        Array.Reverse(_temp);
        return new string(_temp);
    }
    #endregion

    /// <summary>
    /// Disables the drop entry of a solved question.
    /// </summary>
    public void DisableHint(int hintIndex)
    {
        dropControl.DisableDropButton(hintIndex);
    }

    public void Reset()
    {
        dropControl.EnabledAllButtons();
    }
    #endregion
}
