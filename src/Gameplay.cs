/*
 * Runs one table of seven clue questions. StartGamePlay loads answers, clues and saved progress
 * into the question, keyboard, answer-bar and hint sections. Each keyboard entry then passes
 * through OnInputEnter and CheckNewInput, and a match goes to AfterRightAnswer, which animates the
 * answer into place and counts it toward completion. solveCounter counts down from zero and
 * reaches -7 when all seven are solved, while isSolved chooses between the path that saves and
 * gives the reward and a replay path that only shows a smile. Initilize must run once before
 * StartGamePlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Gameplay : MonoBehaviour
{
    [SerializeField]
    private Text tableNumberText;

    public Color answerColor;


    #region Propert
    public GameObject mainGameMenu;
    public HintManager hintManager;
    public RewardSection reward;
    public GameObject hintButton;
    public Text textCarrier;

    /// <summary>
    /// True once solveCounter, which drops by one per solved question, has reached -7, meaning all
    /// seven are solved.
    /// </summary>
    public bool IsComplete { get { return solveCounter == -7; } }
    public int CoinAmount { get { return MainData.GetCoinCount; } }
    public int StarCount { get { return MainData.GetStarCount; } }
    public string[] Clue { get; private set; }
    public string[] Answer { get; private set; }
    public string[] BakedAnswer { get; private set; }
    public bool Activation
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            // Showing or hiding the screen first stops every coroutine running here, such as the
            // flying answer label, and stops the reward animation, then gives the reward the same
            // visibility.
            StopAllCoroutines();
            gameObject.SetActive(value);
            reward.Stop();
            reward.Activation = value;
        }
    }

    public bool HintState
    {
        get
        {
            return hintManager.gameObject.activeSelf;
        }
        set
        {
            hintManager.gameObject.SetActive(value);
        }
    }

    [HideInInspector]
    public CanvasGroup group;
    [SerializeField]
    private QuestionSection questionSection;
    [SerializeField]
    private InputAnswer inputAnswer;
    [SerializeField]
    private Keyboard keyboard;

    #endregion

    #region Local Field

    private int tableId;

    /// <summary>
    /// Starts at zero and is decremented for each question already solved at load and for each new
    /// right answer; -7 marks completion, and ReloadGame puts it back to zero.
    /// </summary>
    private int solveCounter;

    /// <summary>
    /// The same array the caller passed as solveState to StartGamePlay; it is read to decide
    /// whether a right answer still needs saving and is not changed here.
    /// </summary>
    private bool[] questionState;

    private int clickCounter;

    /// <summary>
    /// Set when the table was already complete at load or is finished now; while true, hint choices
    /// and right answers are not saved and completion only shows the smile.
    /// </summary>
    private bool isSolved;

    public float labeMoveSpeed = 5f;
    #endregion


    #region Initilize
    /// <summary>
    /// Builds seven question rows and twenty keyboard buttons from the prefabs, routes keyboard
    /// presses to OnInputEnter, and starts the screen at alpha zero with the hint panel and flying
    /// label off. The sections set up here are what StartGamePlay fills.
    /// </summary>
    public void Initilize(MainData mainData, Action onAnimationDone)
    {
        group = transform.GetChild(0).GetComponent<CanvasGroup>();
        questionSection.InitialClues(7, mainData.prefabs.QuestionPrefab);
        keyboard.InitialInput(20, mainData.prefabs.gameButtonPrefab, OnInputEnter);
        inputAnswer.Initilize();
        hintManager.Initilize(this);
        hintManager.gameObject.SetActive(false);
        reward.Initialize();
        textCarrier.gameObject.SetActive(false);
        group.alpha = 0f;
    }

    public void OnGameReset()
    {
        ShowReloadPopup();
    }

    public void OnHint()
    {
        // Raising IgnorePanelState blocks the reload popup while the gameplay group fades out and
        // the hint panel fades in; the fade-out callback lowers it again.
        GameManager.Ins.IgnorePanelState = true;
        GameManager.currentMenu = Menus.Hint;
        SoundManager.Ins.PlayOpenHint();
        hintManager.Activation = true;
        StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, hintManager.Group));
        StartCoroutine(MainData.FadeOut(GameManager.fadeSpeed, group, GameManager.Ins.DisableIgonrePanel));
    }


    #endregion

    #region GamePlay

    /// <summary>
    /// Per question, Answer keeps the text as given, while BakedAnswer has its spaces removed and
    /// one letter folded into another, and BakedAnswer is what guesses are compared with. Each
    /// question already marked in solveState moves solveCounter one step down, so a table with 4
    /// saved answers starts at -4 and needs 3 more. tableId % 2 picks one of two music tracks.
    /// </summary>
    public void StartGamePlay(GamepalyData.TableAssetData data, string tableNumber, int tableId, short[] hintStatus, bool[] solveState, bool[] buttonState)
    {
        tableNumberText.text = tableNumber + Fa.faConvert("جدول ");
        reward.Activation = false;
        clickCounter = 0;
        int questionCounter = data.questionData.Length;
        Answer = new string[questionCounter];
        BakedAnswer = new string[questionCounter];
        Clue = new string[questionCounter];
        questionState = solveState;
        solveCounter = 0;
        for (int i = 0; i < questionCounter; i++)
        {
            Answer[i] = data.questionData[i].Answer;
            BakedAnswer[i] = ProparingInputText(data.questionData[i].Answer.Replace("آ", "ا"), false);
            Clue[i] = data.questionData[i].Clue;
            if (solveState[i])
                solveCounter--;
        }
        questionSection.SetData(BakedAnswer, Answer, Clue, solveState, answerColor);
        inputAnswer.ResetAnswer();
        keyboard.SetData(data.optionButton, buttonState);
        hintManager.SetData(Clue, hintStatus, solveState);
        this.tableId = tableId;
        // A table loaded with all seven solved opens as finished, with no hint button and only the
        // smile.
        isSolved = solveCounter == -7;
        if (isSolved)
        {
            reward.ShowJustSmile();
            hintButton.SetActive(false);
        }
        else
        {
            hintButton.SetActive(true);
            SoundManager.Ins.PlayGamePlayMusic(tableId % 2);
        }
    }

    #region Input
    public void OnInputEnter(string input)
    {
        // A non-empty string from the answer bar is checked as a guess, and an empty one makes the
        // keyboard undo its last click.
        string newAnswer = inputAnswer.AddNewAnswer(input);
        if (newAnswer != string.Empty)
            CheckNewInput(newAnswer);
        else
            keyboard.RemoveLastClick();
    }

    public void AfterRightAnswer(int questionId)
    {
        clickCounter = 0;
        // IgnorePanelState stays up so no reload popup can open until GoToAnswer finishes and
        // lowers it. The clicked buttons are popped before the answer leaves the bar, and their
        // indexes are what gets saved with the solved question.
        GameManager.Ins.IgnorePanelState = true;
        SoundManager.Ins.PlayCompleteWord();
        int[] buttomIndex = keyboard.PopClickedButton(false);
        inputAnswer.RemoveRightAnswer(Answer[questionId], textCarrier);
        Text endText = questionSection.GetQuestionAnswerText(questionId);
        StartCoroutine(GoToAnswer(endText));
        hintManager.DisableHint(questionId);
        // Only a table not yet finished saves progress and can give the reward, and a replay only
        // shows the smile.
        if (!isSolved)
            CheckCompletenessByFile(questionId, questionState, buttomIndex);
        else
            CheckCompletnessSimple();
    }

    public void ResetAnswer()
    {
        // Returns the clicked keyboard buttons and clears the bar; the clear sound plays only when
        // inputAnswer.ResetAnswer returns false.
        keyboard.PopClickedButton(true);
        clickCounter = 0;
        if (!inputAnswer.ResetAnswer())
            SoundManager.Ins.PlayClearGuessBar();
    }
    #endregion

    #region HintManager
    public void SaveHint(int questionId, int hintId)
    {
        // Records a hint choice for this table, unless the table is already solved.
        if (!isSolved)
            GameManager.SaveChooseHint(tableId, questionId, hintId);
    }
    #endregion

    /// <summary>
    /// Revers the input then compare to the answer if it's right then it will 
    /// return the right answer index if it's wrong it will return -2
    /// </summary>
    /// <returns></returns>
    public int CheckNewInput(string answerString)
    {
        SoundManager.Ins.PlayKeyboardClick();
        ++clickCounter;
        // The guess loses its spaces, and if it starts with a character above code 256 its
        // space-separated pieces are joined in reverse order before the comparison.
        answerString = ProparingInputText(answerString, true);
        int rightAnswerID = -2;
        for (int i = 0; i < Answer.Length; i++)
        {
            bool rightAnswer = answerString == BakedAnswer[i];

            // Solved questions are skipped, so when two questions share a baked answer the first
            // unsolved one takes the match, and one guess solves at most one question.
            if (!questionSection.IsQuestionSolved(i) && rightAnswer)
            {
                rightAnswerID = i;
                questionSection.CheckRightQuestion(i, string.Empty, answerColor);
                AfterRightAnswer(i);
                break;
            }
        }
        return rightAnswerID;
    }
    #region Continue
    /// <summary>
    /// Reached only while the table was not already solved. On the seventh solve it asks
    /// GameManager for the star count, shows the reward with the coin total read before the stars
    /// are added as coins, and hides the hint button. A question already saved as solved in
    /// questionState is not saved again.
    /// </summary>
    public void CheckCompletenessByFile(int questionId, bool[] questionState, int[] answerButtonIndex)
    {
        --solveCounter;
        if (solveCounter == -7)
        {
            // From here a reload and replay of this table takes the simple completion path.
            isSolved = true;
            int star = GameManager.Ins.AfterCompeletTable();
            reward.Activation = true;
            hintButton.SetActive(false);
            reward.ShowReward(3f, star, MainData.GetCoinCount, GameManager.Ins.RefreshStar);
            MainData.AddCoin(star);
        }
        if (!questionState[questionId])
            GameManager.SaveSolvedQuestion(tableId, questionId, answerButtonIndex);
    }
    /// <summary>
    /// Replay path: counts the solve the same way, and on completion shows the smile, plays the
    /// completion music and returns to the table list after six seconds.
    /// </summary>
    public void CheckCompletnessSimple()
    {
        --solveCounter;
        if (solveCounter == -7)
        {
            reward.ShowSmileByFade();
            hintButton.SetActive(false);
            SoundManager.Ins.PlayCompeleteTableMusic();
            StartCoroutine(GameManager.Ins.BackToTableList(6f));
        }
    }
    #endregion

    /// <summary>
    /// Reached from the yes button of the reload popup. It puts the sections and counters back to
    /// unsolved but leaves isSolved and questionState as they were.
    /// </summary>
    private void ReloadGame()
    {
        SoundManager.Ins.PlayGamePlayMusic(tableId % 2);
        StopAllCoroutines();
        questionSection.ResetQuestions(BakedAnswer);
        keyboard.ResetButtons();
        inputAnswer.ResetAnswer();
        hintManager.Reset();
        hintButton.SetActive(true);
        reward.Activation = false;
        solveCounter = 0;
        clickCounter = 0;
    }

    /// <summary>
    /// Splits on spaces and joins the pieces with nothing between them, so "ab cd" becomes "abcd".
    /// With isRevers and a first character above code 256 the pieces are joined in reverse order,
    /// so the same input would give "cdab". Reading input[0] needs a non-empty string.
    /// </summary>
    private string ProparingInputText(string input, bool isRevers)
    {
        string[] clean = input.Split(' ');
        if (isRevers)
        {
            if (input[0] > 256)
                Array.Reverse(clean);
        }
        return string.Join(string.Empty, clean);
    }

    /// <summary>
    /// Waits one second, then moves the label toward the target at labeMoveSpeed world units per
    /// second while tinting it toward answerColor. It stops once the squared distance is at most
    /// 0.5, snaps into place, hands its text to the target, turns black again and lowers
    /// IgnorePanelState.
    /// </summary>
    private IEnumerator GoToAnswer(Text targetText)
    {
        textCarrier.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        Transform T = textCarrier.transform;
        Vector3 targetPos = targetText.transform.position;

        while ((T.position - targetPos).sqrMagnitude > 0.5f)
        {
            yield return null;
            T.position = Vector3.MoveTowards(T.position, targetPos, Time.deltaTime * labeMoveSpeed);
            textCarrier.color = Color.Lerp(textCarrier.color, answerColor, Time.deltaTime);
        }

        T.position = targetPos;
        textCarrier.gameObject.SetActive(false);
        targetText.text = textCarrier.text;
        textCarrier.color = Color.black;
        GameManager.Ins.DisableIgonrePanel();
    }
    #region Button Event
    #region Method
    public string IntToText(int count)
    {
        return Convert.ToString(count);
    }

    public void RemoveCoin(int cost)
    {
        MainData.RemoveCoin(cost);
    }

    public void ShowBuyCoinPopup(string text)
    {
        GameManager.Ins.ShowBuyPopup(text, hintManager.Group);
    }
    #endregion

    #region Action
    public void ShowReloadPopup()
    {
        // Opens only while IgnorePanelState is down, so not during an answer or hint transition.
        // Yes reloads the table, and both buttons close the popup and clear the blur flag.
        if (!GameManager.Ins.IgnorePanelState)
        {
            StopAllCoroutines();
            PopUp newPopWindow = GameManager.Ins.GetPopupMenu();
            string message = Fa.faConvert("آیا می خواهید جدول به حالت حل نشده برگردد؟");
            newPopWindow.SetData(message, true, true);
            newPopWindow.SetYesData(null, () =>
            {
                ReloadGame();
                newPopWindow.Activation = false;
                SoundManager.Ins.PlayPopupClick();
                GameManager.Ins.blurBackground = false;
            });
            newPopWindow.SetNoData(null, () =>
            {
                newPopWindow.Activation = false;
                SoundManager.Ins.PlayPopupClick();
                GameManager.Ins.blurBackground = false;
            });
        }
    }

    /// <summary>
    /// Does the same save, charge and HUD refresh as the yes action of ShowBuyHintPopup, without a
    /// popup.
    /// </summary>
    public void BuyHint(int hintId, int selectedQuestion, int hintCost) { SaveHint(selectedQuestion, hintId); RemoveCoin(hintCost); UpdateHUD(); }

    public PopUp ShowBuyHintPopup(UnityEngine.Events.UnityAction onBuy, int hintId, int selectedQuestion, int hintCost)
    {
        PopUp newPopWindow = GameManager.Ins.GetPopupMenu();
        newPopWindow.SetContext = string.Format("");
        // The added steps are appended to onBuy, so the caller's action runs first, then the hint
        // is saved, the cost removed and the HUD refreshed. Both yes and no make the hint panel
        // interactable again.
        onBuy += () =>
        {
            SaveHint(selectedQuestion, hintId);
            RemoveCoin(hintCost);
            UpdateHUD();
            hintManager.Group.interactable = true;
        };

        newPopWindow.SetYesData(null, onBuy);
        newPopWindow.SetNoData(null, () => { hintManager.Group.interactable = true; });
        return newPopWindow;
    }

    public void UpdateHUD()
    {
        GameManager.Ins.RefreshHUD();
    }

    public void ApplyHint(string finalHint)
    {
        // Closes the hint menu through GameManager.OnBack, draws the hint into the answer bar and
        // resets the keyboard's answer buttons.
        GameManager.Ins.OnBack();
        SoundManager.Ins.PlayRecieveHint();
        inputAnswer.DrawHint(finalHint);
        keyboard.ResetAnswerButton();
        clickCounter = 0;
    }

    public void StopRewardProcess()
    {
        StopAllCoroutines();
        reward.Stop();
        GameManager.Ins.RefreshHUD();
    }

    #endregion
    #endregion
    #endregion
}
