/*
 * Builds the player's answer text word by word in a UI Text and caps its length. It can move a
 * solved answer's Text under the input area, and shows hints in the placeholder while flashing the
 * background. Initilize must run before AddNewAnswer, because answerTmp starts out null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class InputAnswer : MonoBehaviour
{
    [SerializeField]
    private Color warningColor;

    [SerializeField]
    private Text inputText;
    [SerializeField]
    private Text placeHolder;
    [SerializeField]
    private Image background;

    private string answerTmp;

    public void Initilize()
    {
        answerTmp = string.Empty;
    }

    /// <summary>
    /// newAsnwer must be non-empty. The total counts one separator space, so 20 existing characters
    /// plus a 10-character word gives 31, which is rejected with an empty return and no change. A
    /// word whose first character is above code 256 is put in front of the text, and any other word
    /// is appended.
    /// </summary>
    public string AddNewAnswer(string newAsnwer) {
        placeHolder.text = string.Empty;
        int currentLength = newAsnwer.Length + answerTmp.Length + 1;
        if (currentLength < 31)
        {
            if (newAsnwer[0] > 256)
            {
                answerTmp = newAsnwer + " " + answerTmp;
                inputText.text = newAsnwer + " " + inputText.text;
            }
            else {
                answerTmp = answerTmp + " " + newAsnwer;
                inputText.text = inputText.text + " " + newAsnwer;
            }
            return answerTmp;
        }
        return string.Empty;
    }


    /// <summary>
    /// The x offset centres the carrier inside the input rect: a width of 400 and a carrier width
    /// of 100 give 150. localPosition is set after reparenting, so it overrides the kept world
    /// position.
    /// </summary>
    public void RemoveRightAnswer(string answer, Text carrierText)
    {
        answerTmp = string.Empty;
        inputText.text = string.Empty;

        if (answer[0] > 256)
        {
            carrierText.text = Fa.faConvert(answer);
        }
        else
        {
            carrierText.text = char.ToUpper(answer[0]) + answer.Substring(1);
        }

        RectTransform parentRect = inputText.GetComponent<RectTransform>();
        Vector3 newPos = Vector3.right * (parentRect.rect.width - carrierText.GetComponent<RectTransform>().rect.width) / 2;
        carrierText.transform.SetParent(parentRect, true);
        carrierText.transform.localPosition = newPos;
    }

    /// <summary>
    /// Returns true when no answer had been entered. Stopping coroutines ends any running flash
    /// before the colour is reset to white.
    /// </summary>
    public bool ResetAnswer()
    {
        StopAllCoroutines();
        background.color = Color.white;
        bool wasEmpty = (string.Empty == answerTmp);
        inputText.text = string.Empty;
        placeHolder.text = string.Empty;
        answerTmp = string.Empty;
        return wasEmpty;
    }


    IEnumerator DelayAction(float interval, System.Action action)
    {
        yield return new WaitForSeconds(interval);
        action();
    }

    /// <summary>
    /// The count is doubled because PingPong with length 1 takes two time units to go
    /// white→target→white. With 1 iteration at speed 1.5, the loop runs until the total reaches 2,
    /// about 1.33 seconds.
    /// </summary>
    IEnumerator BackgroundAmimation(int iteratTime,float speed,Color targetColor)
    {
        float walkThrow = 0;
        iteratTime = iteratTime * 2;
        while (walkThrow < iteratTime)
        {
            walkThrow += Time.deltaTime * speed;

            float val = Mathf.PingPong(walkThrow, 1);
            background.color = Color.Lerp(Color.white, targetColor, val);

            yield return null;
        }
        background.color = Color.white;
    }

    /// <summary>
    /// Clears the typed answer, then restarts a single flash after stopping any earlier one.
    /// </summary>
    public void DrawHint(string finalHint)
    {
        answerTmp = string.Empty;
        inputText.text = string.Empty;
        placeHolder.text = finalHint; 

        background.color = Color.white;

        StopAllCoroutines();
        StartCoroutine(BackgroundAmimation(1, 1.5f,warningColor));
    }

}
