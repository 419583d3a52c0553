/*
 * Shows the table-complete reward on this object: the smile, shown at once or faded in, and
 * optionally a coin count. The count rolls the header's coin figure from the old total to the new
 * one in a coroutine, with sounds, then calls onDone. Every show activates the object and stops
 * running coroutines first, so a new show cancels an earlier count or fade.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The table-complete reward: the smile, and the gift coins counted up into the header.
/// </summary>
public class RewardSection : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup smile;
    [SerializeField]
    private GameObject coinPart;
    [SerializeField]
    private Text coinText;
    [SerializeField]
    private float fadeSpeed = 1f;

    public bool Activation
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void Initialize()
    {
        smile.gameObject.SetActive(false);
        coinPart.SetActive(false);
    }

    /// <summary>
    /// The count runs for about 4/speed seconds; it needs this object active.
    /// </summary>
    public void ShowReward(float speed, int coins, int coinsBefore, Action onDone)
    {
        // Activation comes first because a coroutine cannot start on an inactive object.
        // StopAllCoroutines then ends any earlier count without its onDone.
        Activation = true;
        StopAllCoroutines();
        ShowSmile();
        coinPart.SetActive(true);
        coinText.text = "+" + coins;
        StartCoroutine(CountCoins(speed, coins, coinsBefore, onDone));
    }

    public void ShowJustSmile()
    {
        Activation = true;
        StopAllCoroutines();
        ShowSmile();
        coinPart.SetActive(false);
    }

    public void ShowSmileByFade()
    {
        Activation = true;
        StopAllCoroutines();
        coinPart.SetActive(false);
        smile.alpha = 0f;
        StartCoroutine(MainData.FadeIn(fadeSpeed, smile));
    }

    public void Stop()
    {
        // Stopping mid-count leaves the header at the last counted value and skips
        // CoinReciveEffect and onDone.
        StopAllCoroutines();
        SoundManager.Ins.StopRewardBackSound();
        SoundManager.Ins.StopStarGift();
    }

    private void ShowSmile()
    {
        smile.gameObject.SetActive(true);
        smile.alpha = 1f;
        // Alpha and scale are reset so that a smile left partly faded or scaled shows in full at
        // once.
        smile.transform.localScale = Vector3.one;
    }

    private IEnumerator CountCoins(float speed, int coins, int coinsBefore, Action onDone)
    {
        SoundManager.Ins.PlayRewardBackSound();
        int shown = coinsBefore;
        float time = 0f;
        while (time < 1f)
        {
            yield return null;
            time += Time.deltaTime * speed / 4f;
            // With coinsBefore 100, coins 50 and speed 2, time grows by deltaTime/2, so the count
            // takes about 2 s. At time 0.5 the header shows 125. Clamp01 caps the last step, so
            // the final value is exactly 150 even when time overshoots 1.
            int value = coinsBefore + (int)(coins * Mathf.Clamp01(time));
            if (value != shown)
            {
                shown = value;
                GameManager.Ins.SetCoinText(shown);
                SoundManager.Ins.PlaySendCoin();
            }
        }
        SoundManager.Ins.StopRewardBackSound();
        GameManager.Ins.CoinReciveEffect();
        onDone();
    }
}
