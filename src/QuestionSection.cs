/*
 * Fills the child QuestionUI components with clue text and answer placeholders, and marks each one
 * solved or reset. It also updates single questions when they are answered. InitialClues must run
 * first, because it collects the QuestionUI components that every other method indexes.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestionSection : MonoBehaviour
{
    QuestionUI[] questionUI;
    /// <summary>
    /// Only the components already under this object are gathered, in hierarchy order.
    /// </summary>
    public void InitialClues(int dataLength, GameObject questionPrefab)
    {
        questionUI = GetComponentsInChildren<QuestionUI>();
    }

    /// <summary>
    /// All arrays are indexed alongside bakedAnswer, and questionUI needs at least as many entries.
    /// An unsolved question shows two spaces, its answer length and the fixed word, so a 4-letter
    /// answer reads as "  4" followed by that word. A solved Latin answer is shown with its first
    /// letter capitalised.
    /// </summary>
    public void SetData(string[] bakedAnswer,string[] answer,string[] clue,bool[] solveState,Color solveColor)
    {
        for (int i = 0,leanth=bakedAnswer.Length; i < leanth; i++)
        {
            int targetLength = bakedAnswer[i].Length;
            string comAnswer = string.Format(new string(' ', 2) + "{1}{0}", "حرف", targetLength);
            if (solveState[i])
            {
                if (answer[i][0] > 256)
                {
                    comAnswer = answer[i];
                }
                else
                {
                    comAnswer = char.ToUpper(answer[i][0]) + answer[i].Substring(1);
                }
            }
            string clueLine = clue[i];
            // Each clue must be non-empty, because its first character picks the conversion.
            if (clueLine[0]>256)
            {
                clueLine = Fa.faConvertLine(clue[i]);
            }
            questionUI[i].Initilize(clueLine, Fa.faConvert(comAnswer), i + 1);
            if (solveState[i])
            {
                questionUI[i].SolveQuestion(solveColor,0);
            }
            else
            {
                questionUI[i].ResetQuestion();
            }
        }
    }

    public bool IsQuestionSolved(int index)
    {
        return questionUI[index].IsSovled;
    }

    /// <summary>
    /// Marks the question solved and replaces the placeholder with the converted answer.
    /// </summary>
    public void CheckRightQuestion(int index, string answer,Color answarColor)
    {
        questionUI[index].SolveQuestion(answarColor, 2);
        questionUI[index].AnswerHint = Fa.faConvert(answer);
    }

    /// <summary>
    /// Rebuilds the length placeholder for every question. bakedClue needs at least as many entries
    /// as questionUI.
    /// </summary>
    public void ResetQuestions(string[] bakedClue)
    {
        for (int i = 0; i < questionUI.Length; i++)
        {
            questionUI[i].ResetQuestion();
            int targetLength = bakedClue[i].Length;
            string comAnswer = string.Format(new string(' ', 2) + "{1}{0}", "حرف", targetLength);
            questionUI[i].AnswerHint = Fa.faConvert(comAnswer);
        }
    }

    public Text GetQuestionAnswerText(int questionId) { 
        return questionUI[questionId].Answer;
    }


}
