/*
 * Shows a sequence of sprites on one background image and calls a completion action once the user
 * moves past the last one. SetSingleSlider shows one sprite, SetMultiSlider steps with both
 * buttons through OnNext, and SetOnWaySlider steps with the next button alone through
 * OnNextOneWay. The multi and one-way forms keep the caller's action in OnDoneTutorial, extended
 * with OnDone, which clears all button listeners and hides the menu.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SlideMenu : MonoBehaviour
{
    [SerializeField]
    private Image background;
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private Button nextAssistor;

    private Sprite[] showSprite;

    /// <summary>
    /// Index of the slide shown; SetMultiSlider and SetOnWaySlider reset it to zero.
    /// </summary>
    private int slideCounter;
    public bool Activation
    {
        get
        {
            return this.gameObject.activeSelf;
        }
        set
        {
            this.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// The next button closes the slide: it runs onDone and then hides.
    /// </summary>
    public void SetSingleSlider(Sprite sprite,UnityAction onDone)
    {
        Activation = true;
        this.background.sprite = sprite;
        nextButton.gameObject.SetActive(true);
        nextAssistor.gameObject.SetActive(false);
        onDone += delegate
        {
            OnDone();          
        };
        nextButton.onClick.RemoveAllListeners();
        nextButton.onClick.AddListener(onDone);
    }

    public void SetMultiSlider(Sprite[] sprite, UnityAction onDone)
    {
        Activation = true;
        showSprite = sprite;
        slideCounter = 0;
        // sprite must hold at least one entry, since slide zero is shown at once.
        background.sprite = showSprite[slideCounter];
        nextButton.gameObject.SetActive(true);
        // Listeners of an earlier call that did not end in OnDone are removed first.
        nextButton.onClick.RemoveAllListeners();
        nextButton.onClick.AddListener(OnNext);
        nextAssistor.gameObject.SetActive(true);
        nextAssistor.onClick.RemoveAllListeners();
        nextAssistor.onClick.AddListener(OnNext);
        OnDoneTutorial = onDone;
        OnDoneTutorial += delegate
        {
            OnDone();
        };
    }
    public void SetOnWaySlider(Sprite[] sprite, UnityAction onDone)
    {
        slideCounter = 0;
        Activation = true;
        showSprite = sprite;
        background.sprite = showSprite[slideCounter];
        nextButton.gameObject.SetActive(true);
        OnDoneTutorial = onDone;
        OnDoneTutorial += delegate { OnDone(); };
        // With more than one sprite each click advances; with one, the first click finishes.
        if (sprite.Length > 1)
        {
            nextButton.onClick.AddListener(OnNextOneWay);
        }
        else
        {
            nextButton.onClick.AddListener(OnDoneTutorial);
        }
        nextAssistor.gameObject.SetActive(false);
    }

    /// <summary>
    /// The caller's completion action followed by OnDone, run once the counter passes the last
    /// slide.
    /// </summary>
    private UnityAction OnDoneTutorial;

    public void OnDone()
    {
        this.nextButton.onClick.RemoveAllListeners();
        this.nextAssistor.onClick.RemoveAllListeners();
        Activation = false;
    }

    /// <summary>
    /// The assistor hides on the last slide, and next from there runs the caller's onDone, which
    /// then hides the menu, so slideCounter never goes past the end.
    /// </summary>
    public void OnNext()
    {
        // With three sprites, the first click shows slide 1, the second shows slide 2 and hides
        // the assistor, and the third makes the counter 3 and finishes.
        slideCounter++;
        if (slideCounter == showSprite.Length)
        {
            OnDoneTutorial();
            return;
        }
        background.sprite = showSprite[slideCounter];
        if (slideCounter == showSprite.Length - 1)
        {
            this.nextAssistor.gameObject.SetActive(false);
        }
    }
    public void OnBack()
    {
        slideCounter--;
        background.sprite = showSprite[slideCounter];
        // Both buttons show again, bringing back the assistor hidden on the last slide.
        nextButton.gameObject.SetActive(true);
        nextAssistor.gameObject.SetActive(true);
    }
    public void OnNextOneWay()
    {
        // With three sprites the first two clicks show slides 1 and 2 and the third finishes.
        slideCounter++;
        if (slideCounter < showSprite.Length)
        {
            background.sprite = showSprite[slideCounter];
        }
        else
        {
            OnDoneTutorial();
        }
    }
}
