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
    /// onDone gets the hide handler only on its local copy, which is never registered, so this
    /// slide has no close action here.
    /// </summary>
    public void SetSingleSlider(Sprite sprite,UnityAction onDone)
    {
        Activation = true;
        this.background.sprite = sprite;
        nextButton.gameObject.SetActive(false);
        nextAssistor.gameObject.SetActive(false);
        onDone += delegate
        {
            OnDone();          
        };
    }

    public void SetMultiSlider(Sprite[] sprite, UnityAction onDone)
    {
        Activation = true;
        showSprite = sprite;
        slideCounter = 0;
        // An empty sprite array throws here.
        background.sprite = showSprite[slideCounter];
        nextButton.gameObject.SetActive(true);
        // Listeners pile up on each call because none are removed until OnDone.
        nextButton.onClick.AddListener(OnNext);
        nextAssistor.gameObject.SetActive(true);
        nextAssistor.onClick.AddListener(OnNext);
        onDone += delegate
        {
            OnDone();
        };
    }
    /// <summary>
    /// One-way tutorial: next moves forward only, and after the last slide OnDoneTutorial runs,
    /// which invokes the caller's onDone and then hides.
    /// </summary>
    public void SetOnWaySlider(Sprite[] sprite, UnityAction onDone)
    {
        slideCounter = 0;
        Activation = true;
        showSprite = sprite;
        background.sprite = showSprite[slideCounter];
        nextButton.gameObject.SetActive(true);
        OnDoneTutorial = onDone;
        OnDoneTutorial += delegate { OnDone(); };
        if (sprite.Length > 1)
        {
            nextButton.onClick.AddListener(OnNextOneWay);
        }
        else
        {
            // With a single slide, the first click ends the tutorial.
            nextButton.onClick.AddListener(OnDoneTutorial);
        }
        nextAssistor.gameObject.SetActive(false);
    }

    private UnityAction OnDoneTutorial;

    public void OnDone()
    {
        this.nextButton.onClick.RemoveAllListeners();
        this.nextAssistor.onClick.RemoveAllListeners();
        Activation = false;
    }

    /// <summary>
    /// The next buttons hide on the last slide, so slideCounter never goes past the end through
    /// them.
    /// </summary>
    public void OnNext()
    {
        slideCounter++;
        background.sprite = showSprite[slideCounter];
        if (slideCounter == showSprite.Length - 1)
        {
            this.nextButton.gameObject.SetActive(false);
            this.nextAssistor.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Nothing here stops slideCounter going below zero on the first slide.
    /// </summary>
    public void OnBack()
    {
        slideCounter--;
        background.sprite = showSprite[slideCounter];
        nextButton.gameObject.SetActive(true);
        nextAssistor.gameObject.SetActive(true);
    }
    public void OnNextOneWay()
    {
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
