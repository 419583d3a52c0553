/*
 * Yes/no dialog: callers set the text and choose which buttons show with SetData, bind actions
 * with SetYesData and SetNoData, and call Show to fade it in. Initialize must run first, since it
 * caches the CanvasGroup and sets the default labels.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopUp : MonoBehaviour
{
    [SerializeField]
    private Text context;
    [SerializeField]
    private Button yes;
    [SerializeField]
    private Button no;
    public float fadeSpeedMulti = 0.5f;
    private CanvasGroup group;

    public bool Activation { get { return this.gameObject.activeSelf; }set { this.gameObject.SetActive(value); } }

    public string SetContext
    {
        set { this.context.text = value; }
    }
    public string SetYesButtonText
    {
        set { this.yes.GetComponentInChildren<Text>().text = value; }
    }
    public string SetNoButtonText
    {
        set { this.no.GetComponentInChildren<Text>().text = value; }
    }

    public void Initialize()
    {
        // Until SetNoData replaces it, the no button only hides the dialog.
        no.onClick.AddListener(delegate { this.gameObject.SetActive(false); });
        SetYesButtonText = "بله".faConvert();
        SetNoButtonText = "خیر".faConvert();
        group = GetComponent<CanvasGroup>();
        // Alpha starts at zero, so the dialog stays transparent until the fade started by Show
        // raises it.
        group.alpha = 0;
    }
    public void Show(float fadeSpeed)
    {
        Activation = true;
        StartCoroutine(MainData.FadeIn(fadeSpeed, group));
    }
    public void Hide(float fadeSpeed, Action onFadeOffDone)
    {
        // The callback runs before the dialog hides, and the hiding is immediate.
        onFadeOffDone();
        Activation = false;
    }
    public void SetYesData(string text, UnityAction onClick)
    {
        // A null text keeps the current label; on click the caller's action runs, then the dialog
        // hides.
        if (text!=null)
        {
            SetYesButtonText = text;
        }  
        yes.onClick.RemoveAllListeners();
        onClick += delegate { Activation = false; };
        yes.onClick.AddListener(onClick);
    }
    public void SetNoData(string text, UnityAction onClick)
    {
        if (text != null)
        {
            SetNoButtonText = text;
        }
        // Clearing the listeners also drops the hide added by Initialize, so a no click closes the
        // dialog only if onClick does so.
        no.onClick.RemoveAllListeners();
        no.onClick.AddListener(onClick);
    }
    public void SetData(string mainText, bool yesButtonState, bool noButtonState)
    {
        SetContext = mainText;
        yes.gameObject.SetActive(yesButtonState);
        no.gameObject.SetActive(noButtonState);
    }
}
