using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One clue row of the table: its number, its clue and the answer slot.
/// </summary>
public class QuestionUI : MonoBehaviour
{
    [SerializeField]
    private Text clueText;
    [SerializeField]
    private Text answerText;
    [SerializeField]
    private Text numberText;
    [SerializeField]
    private Color normalColor = Color.black;

    public bool IsSovled { get; private set; }

    public string AnswerHint
    {
        set { answerText.text = value; }
    }

    public Text Answer
    {
        get { return answerText; }
    }

    public void Initilize(string clue, string answerText, int number)
    {
        clueText.text = clue;
        this.answerText.text = answerText;
        numberText.text = number.ToString();
    }

    /// <summary>
    /// The state is 0 for a row restored from the save and 2 for a fresh solve; both look the same.
    /// </summary>
    public void SolveQuestion(Color color, int state)
    {
        IsSovled = true;
        answerText.color = color;
    }

    public void ResetQuestion()
    {
        IsSovled = false;
        answerText.color = normalColor;
    }
}
