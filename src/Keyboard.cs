using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The option pieces of a table. A pressed piece stays shown but cannot be pressed again until it
/// is given back; pieces used in solved answers are hidden.
/// </summary>
public class Keyboard : MonoBehaviour
{
    private Button[] buttons;
    private Text[] labels;
    private string[] options;
    private Action<string> onInput;
    // Indexes pressed since the last pop, in press order.
    private List<int> clicked = new List<int>();

    public void InitialInput(int count, GameObject buttonPrefab, Action<string> onInput)
    {
        this.onInput = onInput;
        buttons = new Button[count];
        labels = new Text[count];
        options = new string[count];
        for (int i = 0; i < count; i++)
        {
            GameObject newButton = Instantiate(buttonPrefab);
            newButton.transform.SetParent(transform, false);
            newButton.SetActive(true);
            buttons[i] = newButton.GetComponent<Button>();
            labels[i] = newButton.GetComponentInChildren<Text>(true);
            int index = i;
            buttons[i].onClick.AddListener(() => { OnClick(index); });
        }
    }

    private void OnClick(int index)
    {
        buttons[index].interactable = false;
        clicked.Add(index);
        onInput(options[index]);
    }

    public void SetData(string[] options, bool[] buttonState)
    {
        clicked.Clear();
        for (int i = 0; i < buttons.Length; i++)
        {
            this.options[i] = options[i];
            labels[i].text = options[i].faConvert();
            buttons[i].interactable = true;
            buttons[i].gameObject.SetActive(!buttonState[i]);
        }
    }

    public void RemoveLastClick()
    {
        if (clicked.Count == 0)
            return;
        int last = clicked[clicked.Count - 1];
        clicked.RemoveAt(clicked.Count - 1);
        buttons[last].interactable = true;
    }

    /// <summary>
    /// Returns the pieces pressed since the last pop. With reset they are given back, otherwise
    /// they are used and hidden.
    /// </summary>
    public int[] PopClickedButton(bool reset)
    {
        int[] result = clicked.ToArray();
        clicked.Clear();
        for (int i = 0; i < result.Length; i++)
        {
            if (reset)
                buttons[result[i]].interactable = true;
            else
                buttons[result[i]].gameObject.SetActive(false);
        }
        return result;
    }

    public void ResetButtons()
    {
        clicked.Clear();
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = true;
            buttons[i].gameObject.SetActive(true);
        }
    }

    public void ResetAnswerButton()
    {
        PopClickedButton(true);
    }
}
