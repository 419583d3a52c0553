/*
 * Shows a tabbed leaderboard where each serialized Board is one tab with a button and content, and
 * Initilize fills every tab with a fixed pool of row objects, top-style rows first. SetBoardData
 * writes received rows into the tab chosen by BoardType, highlights the player's own name and
 * hides leftover rows. lastOpenTab records the open tab so a click can close it, and tab 2 is the
 * one open after Initilize and ResetTabs. The Json classes describe the received data, with three
 * boards in one pack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region Json Class
public class LeaderboardData
{
    public PlayerObj[] topusers;
    public PlayerObj[] userposition;
}
public class LeaderboardPack
{
    public LeaderboardData mleaderboard;
    public LeaderboardData wleaderboard;
    public LeaderboardData leaderboard;

}
#endregion
[System.Serializable]
public class Board
{
    public BoardType type;
    public Button tabButton;
    public GameObject tabContent;
    private PlayerBoard[] playerBoard;

    #region Initilize
    public void Initilize(PlayerBoard[] board, UnityEngine.Events.UnityAction onClick)
    {
        playerBoard = board;
        tabButton.onClick.AddListener(onClick);
    }
    #endregion

    /// <summary>
    /// Besides swapping sprite, text color and visibility, it puts the content's first child at
    /// anchored y 40 and scrolls to the top. An open tab's button is not interactable, so it can't
    /// be clicked again.
    /// </summary>
    public void SetActivation(bool state, Sprite image, Color textColor)
    {
        tabButton.image.sprite = image;
        tabButton.GetComponentInChildren<Text>().color = textColor;
        tabContent.gameObject.SetActive(state);
        RectTransform TC = tabContent.transform.GetChild(0).GetComponent<RectTransform>();
        TC.anchoredPosition = new Vector2(TC.anchoredPosition.x, 40);
        tabContent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        tabButton.interactable = !state;
    }

    public PlayerBoard[] GetBorad { get { return playerBoard; } }
}
public class LeaderBoard : MonoBehaviour
{

    public int topBoardCount = 10;
    public int remainBoardCount = 11;
    #region Tab
    [SerializeField]
    private Board[] board;

    [SerializeField]
    private Sprite tabOnSprit;
    [SerializeField]
    private Color textOnColor;
    [SerializeField]
    private Sprite tabOffSprit;
    [SerializeField]
    private Color textOffColor;
    #endregion

    #region Player
    [SerializeField]
    private Sprite playerAvatar;
    [SerializeField]
    private Color playerTextColor;
    [SerializeField]
    private Sprite defualtAvatar;
    [SerializeField]
    private Color defualtTextColor;
    #endregion
    private bool IsLoading;

    #region Property
    public CanvasGroup Group { get; private set; }
    public bool Activation { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }
    #endregion

    private int lastOpenTab;

    private int topFontSize;
    private int defualtFontSize;

    public int animationSpeed = 3;

    #region Initilize
    /// <summary>
    /// Each tab gets topBoardCount + remainBoardCount rows, 21 by default, under its "Player List"
    /// child. Font sizes come from rows 0 and 15 of the first tab, so row 15 must be a
    /// remaining-style row, and at least three tabs must exist for tab 2 to open.
    /// </summary>
    public void Initilize(GameObject topBoardPrefab, GameObject defualtBoardPrefab)
    {
        Group = GetComponent<CanvasGroup>();
        for (int i = 0; i < board.Length; i++)
        {
            PlayerBoard[] playerBoard = new PlayerBoard[topBoardCount + remainBoardCount];
            Transform parent = board[i].tabContent.transform.FindChild("Player List");
            for (int j = 0; j < topBoardCount; j++)
            {
                playerBoard[j] = Instantiate(topBoardPrefab).GetComponent<PlayerBoard>();
                playerBoard[j].Initilize(parent);
            }
            for (int j = topBoardCount; j < topBoardCount + remainBoardCount; j++)
            {
                playerBoard[j] = Instantiate(defualtBoardPrefab).GetComponent<PlayerBoard>();
                playerBoard[j].Initilize(parent);
            }
            int tabIndex = i;
            // The lambda reads lastOpenTab at click time, so whichever tab is open then is the one
            // closed.
            board[i].Initilize(playerBoard, () => { OnClickTab(tabIndex, lastOpenTab); });
            board[i].SetActivation(false, tabOffSprit, textOffColor);
        }
        topFontSize = board[0].GetBorad[0].GetFontSize;
        defualtFontSize = board[0].GetBorad[15].GetFontSize;
        board[2].SetActivation(true, tabOnSprit, textOnColor);
        lastOpenTab = 2;
    }
    #endregion

    /// <summary>
    /// Top players fill rows from 0, additional players follow straight after them, and rows past
    /// both lists are hidden; with 10 top and 5 more, rows 10 to 14 are used and 15 to 20 hidden. A
    /// row whose name equals the player's gets the player avatar and color and a font 10 points
    /// larger. Both lists together must fit in the row pool.
    /// </summary>
    public void SetBoardData(PlayerObj[] topPlayers, PlayerObj[] additionalPlayer, BoardType type)
    {
        PlayerBoard[] trueBoard = board[(int)type].GetBorad;
        string playerName = GameManager.GetPlayerName();
        for (int i = 0; i < topPlayers.Length; i++)
        {
            trueBoard[i].Activation = true;
            trueBoard[i].SetData(topPlayers[i].rank, topPlayers[i].name, topPlayers[i].score, topFontSize, defualtAvatar, defualtTextColor);
            if (topPlayers[i].name == playerName)
                trueBoard[i].SetAvatar(playerAvatar, topFontSize + 10, playerTextColor);
        }
        for (int i = 0; i < additionalPlayer.Length; i++)
        {
            trueBoard[i + topPlayers.Length].Activation = true;
            trueBoard[i + topPlayers.Length].SetData(additionalPlayer[i].rank, additionalPlayer[i].name, additionalPlayer[i].score, defualtFontSize, defualtAvatar, defualtTextColor);
            if (additionalPlayer[i].name == playerName)
                trueBoard[i + topPlayers.Length].SetAvatar(playerAvatar, defualtFontSize + 10, playerTextColor);
        }
        for (int i = topPlayers.Length + additionalPlayer.Length; i < trueBoard.Length; i++)
            trueBoard[i].Activation = false;
    }

    public void EnableLeaderBoard()
    {
        Activation = true;
    }

    public void DisableLeaderBoard()
    {
        StopAllCoroutines();
        Activation = false;
    }




    private void OnClickTab(int clickedTab, int openTab)
    {
        SoundManager.Ins.PlayClick();
        // Opens the clicked tab before closing the one open until now.
        lastOpenTab = clickedTab;
        board[clickedTab].SetActivation(true, tabOnSprit, textOnColor);
        board[openTab].SetActivation(false, tabOffSprit, textOffColor);
    }

    public void ResetTabs()
    {
        // Closes whichever tab is open and reopens tab 2, the same default Initilize sets.
        board[lastOpenTab].SetActivation(false, tabOffSprit, textOffColor);
        board[2].SetActivation(true, tabOnSprit, textOnColor);
        lastOpenTab = 2;
    }
}
