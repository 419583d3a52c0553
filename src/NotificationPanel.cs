/*
 * Shows one notification panel in three forms: a gift whose picture is downloaded from a URL while
 * a spinner turns, a warning with a bundled sprite, and an off-sell offer with one of three preset
 * sprites. Each Show method activates the panel, fades its CanvasGroup in, binds the close button
 * and binds the billboard button, either through SetBillboardTexture or directly. The close action
 * is extended to hide the panel after the caller's code runs, and in the gift and off-sell forms
 * the select action is extended the same way.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NotificationPanel : MonoBehaviour
{
    /// <summary>
    /// Payload shapes with public fields only; the Show methods here take plain arguments instead
    /// of these objects.
    /// </summary>
    public class ServerMessage
    {
        public OffSellMessage off;
        public PresentGift present;
    }
    [Serializable]
    public class OffSellMessage
    {
        public string code;
        public string message;
    }
    [Serializable]
    public class PresentGift
    {
        public int coinCount;
        public string description;
        public string imageURL;
        public int presentId;
    }

    /// <summary>
    /// Degrees the spinner turns per frame, so its speed follows the frame rate: 5 at 60 frames per
    /// second is 300 degrees a second.
    /// </summary>
    private const float animSpeed = 5;

    [SerializeField]
    private Transform loadImage;
    [SerializeField]
    private Image billboard;
    [SerializeField]
    private Text message;
    [SerializeField]
    private Button close;
    [SerializeField]
    private Sprite[] offSellSprite;

    private CanvasGroup group;
    /// <summary>
    /// Handle of the running spinner, so SetBillboardTexture can stop it alone while a fade keeps
    /// going.
    /// </summary>
    private Coroutine loadingAnimation;
    public bool Activation
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
    public bool IsChecking;

    private static Dictionary<string, int> dm;

    /// <summary>
    /// Caches the CanvasGroup that every fade uses and leaves the panel hidden, so this must run
    /// before any Show method.
    /// </summary>
    public void Initialize()
    {
        Activation = true;
        group = GetComponent<CanvasGroup>();
        Activation = false;
    }

    public void ShowGiftCoin(
        float fadeSpeed,
        string title,
        string imageURL,
        UnityAction onSelect,
        UnityAction onClose)
    {
        IsChecking = false;
        Activation = true;
        billboard.gameObject.SetActive(false);
        close.onClick.RemoveAllListeners();

        // Adding to the parameter builds a new delegate and leaves the caller's action as it was;
        // the caller's code runs first, then the panel hides.
        onClose += delegate
        {
            Activation = false;
        };
        close.onClick.AddListener(onClose);
        message.text = title;
        onSelect += delegate
        {
            Activation = false;
        };
        StartCoroutine(MainData.FadeIn(fadeSpeed, group));
        loadingAnimation = StartCoroutine(LoadingAnimation(animSpeed));
        // LoadSprite ends in SetBillboardTexture, which stops the endless loading spin; a fade
        // still running goes on.
        StartCoroutine(LoadSprite(imageURL, onSelect));
    }
    public void ShowSimpleNotification(
        float fadeSpeed,
        string title,
        string imageURL,
        UnityAction onSelect,
        UnityAction onClose)
    {
        Activation = true;
        close.onClick.RemoveAllListeners();
        onClose += delegate
        {
            Activation = false;
        };
        close.onClick.AddListener(onClose);
        billboard.gameObject.SetActive(false);
        message.text = title;
        StartCoroutine(MainData.FadeIn(fadeSpeed, group));
        Sprite sp = Resources.Load<Sprite>("Warning");
        // Here onSelect is bound unchanged, so a billboard click leaves the panel visible unless
        // the caller's action hides it.
        SetBillboardTexture(sp, onSelect);
    }
    public void ShowOffSell(float fadeSpeed,
        string packId,
        string title,
        UnityAction onSelect,
        UnityAction onClose)
    {
        IsChecking = false;
        Activation = true;
        close.onClick.RemoveAllListeners();
        onClose += delegate { Activation = false; };
        close.onClick.AddListener(onClose);
        StartCoroutine(MainData.FadeIn(fadeSpeed, group));
        loadImage.gameObject.SetActive(false);
        message.text = title;
        billboard.gameObject.SetActive(true);

        Button download = billboard.GetComponent<Button>();
        download.onClick.RemoveAllListeners();
        onSelect += delegate
        {
            Activation = false;
        };
        download.onClick.AddListener(onSelect);

        Sprite sprite = null;
        // Only the three listed ids pick a sprite, which needs offSellSprite to hold at least
        // three entries; any other id leaves the billboard with no sprite.
        switch (packId)
        {
            case "Coin_4":
                sprite = offSellSprite[0];
                break;

            case "Coin_5":
                sprite = offSellSprite[1];
                break;

            case "Coin_6":
                sprite = offSellSprite[2];
                break;
        }
        billboard.sprite = sprite;
    }
    private void SetBillboardTexture(Sprite T, UnityAction onSelect)
    {
        billboard.sprite = T;
        billboard.gameObject.SetActive(true);
        Button download = billboard.GetComponent<Button>();
        // Earlier listeners are removed so a click runs only the latest onSelect.
        download.onClick.RemoveAllListeners();
        download.onClick.AddListener(onSelect);
        loadImage.gameObject.SetActive(false);
        if (loadingAnimation != null)
            StopCoroutine(loadingAnimation);
    }
    private void OnClose()
    {
        StopAllCoroutines();
        Activation = false;
    }
    private IEnumerator LoadingAnimation(float rotaionSpeed)
    {
        loadImage.gameObject.SetActive(true);
        // Resetting to identity makes each run start upright, whatever angle the last run stopped
        // at.
        loadImage.rotation = Quaternion.identity;
        // Runs until stopped by SetBillboardTexture or by StopAllCoroutines in OnClose.
        while (Application.isPlaying)
        {
            yield return null;
            loadImage.Rotate(Vector3.forward * rotaionSpeed);
        }
    }
    private IEnumerator LoadSprite(string url, UnityAction onSelect)
    {

        WWW downloader = new WWW(url);
        // Yielding the WWW object suspends the coroutine until the download finishes.
        yield return downloader;
        Texture2D webTexture = downloader.texture;
        downloader.Dispose();
        // The sprite covers the whole downloaded texture, whatever its size.
        Rect rect = new Rect(0, 0, webTexture.width, webTexture.height);
        Sprite T = Sprite.Create(webTexture, rect, new Vector2(0.5f, 0.5f));
        SetBillboardTexture(T, onSelect);
    }
}
