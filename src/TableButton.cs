/*
 * A table entry button with a label and two marker objects for edit and complete states.
 * Initialize must run before SetData or RemoveEvents, since it caches the Button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TableButton : MonoBehaviour
{
    public Text context;
    public GameObject editState;
    public GameObject compeleteState;
    private Button button;
    public bool Activation
    {
        set
        {
            gameObject.SetActive(value);
        }
    }
    public void Initialize(string text)
    {
        this.context.text = text;
        button = GetComponent<Button>();
        // Starts with both markers hidden.
        SetState = 0;
    }
    public void RemoveEvents()
    {
        button.onClick.RemoveAllListeners();
    }
    public void SetData(int state,UnityAction clickEvent)
    {
        Activation = true;
        // State 0 hides both markers, 1 shows only the edit marker, 2 only the complete marker;
        // any other value leaves them as they are.
        switch (state)
        {
            case 0:
                editState.SetActive(false);
                compeleteState.SetActive(false);
                break;
            case 1:
                editState.SetActive(true);
                compeleteState.SetActive(false);
                break;
            case 2:
                editState.SetActive(false);
                compeleteState.SetActive(true);
                break;
        }
        // Listeners build up across calls, so RemoveEvents must run before rebinding or earlier
        // actions fire too.
        button.onClick.AddListener(clickEvent);
    }
    /// <summary>
    /// Same state codes as SetData, without showing the button or binding a click.
    /// </summary>
    public int SetState
    {
        set
        {
            switch (value)
            {
                case 0:
                    editState.SetActive(false);
                    compeleteState.SetActive(false);
                    break;
                case 1:
                    editState.SetActive(true);
                    compeleteState.SetActive(false);
                    break;
                case 2:
                    editState.SetActive(false);
                    compeleteState.SetActive(true);
                    break;
            }
        }
    }
    public string GetContext
    {
        get
        {
            return context.text;
        }
    }
}
