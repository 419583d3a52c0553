/*
 * Drives the header's coin and star texts through write-only properties and ties the sound button
 * to MainData.GetSoundState. Initilize must run first: it starts the SoundManager, shows the
 * stored state and subscribes the click. Each click flips the stored state, applies it to the
 * music and the button sprite, then plays a click sound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The header: coin and star counts and the sound switch. It starts the SoundManager.
/// </summary>
public class HeaderManager : MonoBehaviour
{
    [SerializeField]
    private Text coinText;
    [SerializeField]
    private Text starText;
    [SerializeField]
    private SoundManager soundManager;
    [SerializeField]
    private Button soundButton;
    [SerializeField]
    private Sprite soundOnSprite;
    [SerializeField]
    private Sprite soundOffSprite;

    public string SetCoinText
    {
        set { coinText.text = value; }
    }
    public string SetStarText
    {
        set { starText.text = value; }
    }

    public void Initilize()
    {
        soundManager.Initilize();
        ApplySoundState(MainData.GetSoundState);
        soundButton.onClick.AddListener(OnSoundClick);
    }

    private void OnSoundClick()
    {
        MainData.GetSoundState = !MainData.GetSoundState;
        ApplySoundState(MainData.GetSoundState);
        SoundManager.Ins.PlayClick();
    }

    private void ApplySoundState(bool state)
    {
        soundManager.MusicActivation = state ? 1 : 0;
        soundButton.image.sprite = state ? soundOnSprite : soundOffSprite;
    }

    public void BoldCoinRecived()
    {
        // Coroutines cannot start on an inactive object, so the bump is skipped while the header
        // is hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(BoldAnimation(0.5f));
        }
    }

    /// <summary>
    /// The coin text grows to 1.4 times its size and back within duration seconds.
    /// </summary>
    private IEnumerator BoldAnimation(float duration)
    {
        Transform T = coinText.transform;
        float time = 0;
        while (time < duration)
        {
            yield return null;
            time += Time.deltaTime;
            // PingPong of time*2/duration rises to 1 at the half and falls back to 0 at the end.
            // With duration 0.5 and time 0.25, the scale is 1.4.
            float value = 1 + Mathf.PingPong(time * 2 / duration, 1) * 0.4f;
            T.localScale = new Vector3(value, value, 1);
        }
        // The last frame can overshoot duration, so the scale is set back to exactly one.
        T.localScale = Vector3.one;
    }
}
