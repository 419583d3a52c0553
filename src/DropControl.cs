/*
 * Wires a fixed set of buttons assigned in the inspector to a toggle. Initialize caches each
 * button's child Text and adds a click listener; clicks then move a single open index and report
 * through OnOpen or OnClose. SetData fills the labels and locks solved clues, so Initialize must
 * run before it because clueText is built there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hint panel's clue list. Each clue button sits in its own slot; clicking a clue opens it,
/// clicking the open one again closes it.
/// </summary>
public class DropControl : MonoBehaviour
{
    [SerializeField]
    private Button[] dropButton;

    public Action<Button, int> OnOpen;
    public Action<Button> OnClose;

    private Text[] clueText;
    /// <summary>
    /// -1 means no clue is open, and at most one index is open at a time.
    /// </summary>
    private int openIndex = -1;

    public int buttonCount { get; private set; }

    public void Initialize()
    {
        buttonCount = dropButton.Length;
        clueText = new Text[buttonCount];
        for (int i = 0; i < buttonCount; i++)
        {
            clueText[i] = dropButton[i].GetComponentInChildren<Text>(true);
            // Copied per pass so each listener keeps its own index rather than the loop's final
            // value.
            int index = i;
            dropButton[i].onClick.AddListener(() => { OnDropClick(index); });
        }
        openIndex = -1;
    }

    private void OnDropClick(int index)
    {
        if (openIndex == index)
        {
            openIndex = -1;
            if (OnClose != null)
                OnClose(dropButton[index]);
        }
        else
        {
            openIndex = index;
            if (OnOpen != null)
                OnOpen(dropButton[index], index);
        }
    }

    public void Reset()
    {
        openIndex = -1;
    }

    /// <summary>
    /// Both arrays are read up to clues.Length, so clues must not exceed the button count and
    /// solved must be at least as long as clues. The open index is left as it was.
    /// </summary>
    public void SetData(string[] clues, bool[] solved)
    {
        for (int i = 0; i < clues.Length; i++)
        {
            clueText[i].text = clues[i];
            if (solved[i])
                DisableDropButton(i);
            else
                dropButton[i].interactable = true;
        }
    }

    public void DisableDropButton(int index)
    {
        dropButton[index].interactable = false;
    }

    public void EnabledAllButtons()
    {
        for (int i = 0; i < buttonCount; i++)
            dropButton[i].interactable = true;
    }
}
