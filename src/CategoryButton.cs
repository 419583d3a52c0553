/*
 * Fills and animates one category entry in a menu: its text fields, a coin or star price badge, a
 * state icon and a click button. Callers pick one of three fill paths: a plain entry with both
 * badges hidden, a priced entry where the sign of the coin value decides which badge shows, or an
 * animated change that rocks and flips the state icon before calling back. Both coroutines write
 * the state image's transform every frame, one its rotation and scale and the other its scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class CategoryButton : MonoBehaviour
{
    #region Class
    public Text context;
    public Text description;
    public Text coinText;
    public Image coinImage;
    public Text starText;
    public Image starImage;
    public Image stateImage;
    public Button button;

    #endregion
    #region Property
    /// <summary>
    /// Write-only; replaces just the description text and leaves the badges, icon and listeners as
    /// they are.
    /// </summary>
    public string SetDescriptionText
    {
        set
        {
            description.text = value;
        }
    }
    #endregion
    #region CoreMethod
    /// <summary>
    /// Layout with no price: hides both badges. Listeners already on the button stay, and
    /// clickEvent is added after them.
    /// </summary>
    public void SetData(string contextText, string descriptionText, Sprite unlockSprite, UnityAction clickEvent)
    {
        coinText.gameObject.SetActive(false);
        coinImage.gameObject.SetActive(false);
        starText.gameObject.SetActive(false);
        starImage.gameObject.SetActive(false);
        context.text = contextText;
        description.text = descriptionText;
        stateImage.sprite = unlockSprite;
        button.onClick.AddListener(clickEvent);
    }
    public void SetData(string contextText, int coin, string star, string descriptionText, Sprite stateSprite, UnityAction clickEvent)
    {
        // Written before the branch, so a negative value such as -1 still ends up in coinText as
        // "-1", only hidden.
        coinText.text = Convert.ToString(coin);
        starText.text = star;
        // A negative coin value means the entry is priced in stars: for example -1 shows the star
        // badge and disables the button, while 0 shows a coin badge reading "0" and leaves the
        // button clickable.
        if (coin < 0)
        {
            coinText.gameObject.SetActive(false);
            coinImage.gameObject.SetActive(false);
            starText.gameObject.SetActive(true);
            starImage.gameObject.SetActive(true);
            button.interactable = false;
        }
        else
        {
            coinText.gameObject.SetActive(true);
            coinImage.gameObject.SetActive(true);
            starText.gameObject.SetActive(false);
            starImage.gameObject.SetActive(false);
            button.interactable = true;
        }
        // Wraps the text in a rich-text colour tag, which the Text component only renders if rich
        // text is enabled on it.
        context.text = string.Format("<color=red>{0}</color>", contextText);
        description.text = descriptionText;
        // A null sprite keeps the current icon, and a null click event adds no listener.
        if (stateSprite != null)
        {
            stateImage.sprite = stateSprite;
        }
        if (clickEvent != null)
        {
            button.onClick.AddListener(clickEvent);
        }
    }
    /// <summary>
    /// Resets both badges and enables the button before the icon animation starts; then it clears
    /// every listener so clickEvent is the only handler. onDone is called from the coroutine, after
    /// the animation ends.
    /// </summary>
    public void SetDataByAnimation(string contextText, Sprite stateSprite, UnityAction clickEvent, Action onDone)
    {
        coinText.text = string.Empty;
        starText.text = string.Empty;
        coinText.gameObject.SetActive(false);
        coinImage.gameObject.SetActive(false);
        starText.gameObject.SetActive(false);
        starImage.gameObject.SetActive(false);
        button.interactable = true;
        context.text = contextText;
        StartCoroutine(StateSpriteAnimation(6, stateSprite, onDone));
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(clickEvent);
    }
    /// <summary>
    /// Two phases share one clock. Phase one runs time from 0.5 to 5.5 in steps of deltaTime ×
    /// speed, about 0.83 s at speed 6, and PingPong maps it to a rocking angle between -20 and 20
    /// degrees about z. Phase two restarts at 0.99 and runs to 3: PingPong falls from 0.99 to 0 at
    /// time 2 and rises back to 1, so the icon shrinks to nothing and then regrows.
    /// </summary>
    IEnumerator StateSpriteAnimation(float speed, Sprite newSprite, Action onDone)
    {
        float time = 0.5f;
        Transform T = stateImage.transform;
        while (time < 5.5f)
        {
            yield return null;
            time += Time.deltaTime * speed;
            float rotateValue = Mathf.PingPong(time, 1);
            T.rotation = Quaternion.Euler(Vector3.forward * (rotateValue * 40 - 20));
        }
        T.rotation = Quaternion.identity;
        time = 0.99f;
        while (time < 3)
        {
            yield return null;
            float value = Mathf.PingPong(time, 1);
            // The sprite is swapped only while the icon is nearly invisible (scale under 0.05), so
            // the change cannot be seen.
            if (value < 0.05f)
            {
                stateImage.sprite = newSprite;
            }
            T.localScale = new Vector3(value, value, 1);
            time += Time.deltaTime * speed;
        }
        // Snaps to the exact end state, because the loop can stop short of it (for example at time
        // 2.98 the scale is 0.98).
        T.localScale = Vector3.one;
        stateImage.sprite = newSprite;
        onDone();

    }
    /// <summary>
    /// Only the shrink-and-regrow flip of phase two; it clears any leftover rotation first and
    /// waits 1.5 s after the flip before calling onDone. At speed 4 the flip takes about 0.5 s.
    /// </summary>
    IEnumerator CheckAnimation(float speed, Sprite newSprite, Action onDone)
    {
        float time = 0.5f;
        Transform T = stateImage.transform;
        T.rotation = Quaternion.identity;
        time = 0.99f;
        while (time < 3)
        {
            yield return null;
            float value = Mathf.PingPong(time, 1);
            if (value < 0.05f)
            {
                stateImage.sprite = newSprite;
            }
            T.localScale = new Vector3(value, value, 1);
            time += Time.deltaTime * speed;
        }
        T.localScale = Vector3.one;
        stateImage.sprite = newSprite;
        yield return new WaitForSeconds(1.5f);
        onDone();
    }
    public void ChangeStateSpriteByAnimation(Sprite compelteSprite, Action onDone)
    {
        StartCoroutine(CheckAnimation(4, compelteSprite, onDone));
    }
    #endregion
}
