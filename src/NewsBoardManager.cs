/*
 * Fetches a JSON message from the domain's /message path within a timeout and turns its present
 * and discount parts into queued actions. When any action is queued, it asks GameManager to show
 * the board. Show then fades the board in and hands each queued action a free pooled panel. Each
 * panel's close reports to OnPanelDone, which closes the board once no other panel is open.
 * Initilize must run first to build the pool, and IsChecking is true while a check runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The news board: checks the server message, then shows a gift present and a discount on pooled
/// notification panels. The board closes when its last open panel is closed.
/// </summary>
public class NewsBoardManager : MonoBehaviour
{
    [SerializeField]
    private Transform content;

    private NotificationPanel[] panels;
    private CanvasGroup group;
    // Filled by the check and shown by Show, since a panel's coroutines need an active board.
    private List<Action<NotificationPanel, float>> pending = new List<Action<NotificationPanel, float>>();

    #region Property
    public bool IsChecking { get; private set; }
    public bool Activation
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
    #endregion

    public void Initilize(GameObject panelPrefab, int count)
    {
        group = GetComponent<CanvasGroup>();
        panels = new NotificationPanel[count];
        for (int i = 0; i < count; i++)
        {
            GameObject obj = Instantiate(panelPrefab);
            obj.transform.SetParent(content, false);
            panels[i] = obj.GetComponent<NotificationPanel>();
            panels[i].Initialize();
        }
    }

    /// <summary>
    /// The key decrypts nothing: the message is plain JSON.
    /// </summary>
    public IEnumerator CheckForServerMessage(float timeout, string key, string domain)
    {
        IsChecking = true;
        // Cleared at the start so a repeated check never shows an older message twice.
        pending.Clear();
        WWW request = new WWW(domain + "/message");
        System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
        // Polls once a frame; with a timeout of 0 the loop does not run at all.
        while (!request.isDone && watch.Elapsed.TotalSeconds < timeout)
        {
            yield return null;
        }
        NotificationPanel.ServerMessage message = null;
        // A timed-out, failed or unparsable reply leaves message null, so nothing is queued and
        // the board is not raised.
        if (request.isDone && string.IsNullOrEmpty(request.error))
        {
            try
            {
                message = JsonConvert.DeserializeObject<NotificationPanel.ServerMessage>(request.text);
            }
            catch (JsonException)
            {
                message = null;
            }
        }
        if (message != null)
        {
            // A present whose id is already signed was claimed before and is not queued.
            if (message.present != null && !MainData.IsCoinIdSigned(message.present.presentId))
            {
                AddGift(message.present);
            }
            if (message.off != null && !string.IsNullOrEmpty(message.off.code))
            {
                AddOffSell(message.off);
            }
            if (pending.Count > 0)
            {
                GameManager.Ins.ProprationShowNewsPanel();
            }
        }
        IsChecking = false;
    }

    public void Show(float fadeSpeed)
    {
        if (pending.Count == 0)
        {
            // Nothing left to show: the input panel raised for the board is released.
            if (!Activation)
                GameManager.Ins.DisableIgonrePanel();
            return;
        }
        if (!Activation)
        {
            // All panels are hidden before the fade, so panels left from an earlier showing do not
            // count as open.
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i].Activation = false;
            }
            Activation = true;
            StartCoroutine(MainData.FadeIn(fadeSpeed, group));
        }
        for (int i = 0; i < pending.Count; i++)
        {
            // A free panel is any inactive one. When the pool runs out, the remaining actions are
            // dropped by the Clear below.
            NotificationPanel panel = Array.Find(panels, p => !p.Activation);
            if (panel == null)
                break;
            pending[i](panel, fadeSpeed);
        }
        pending.Clear();
    }

    private void AddGift(NotificationPanel.PresentGift present)
    {
        string description = Fa.faConvert(present.description ?? string.Empty);
        pending.Add((panel, fadeSpeed) => panel.ShowGiftCoin(fadeSpeed, description, present.imageURL,
            () =>
            {
                // Signing the id after adding the coins makes a second claim of the same present
                // give nothing.
                if (!MainData.IsCoinIdSigned(present.presentId))
                {
                    GameManager.AddCoin(present.coinCount);
                    MainData.SignCoinId(present.presentId);
                    GameManager.Ins.CoinReciveEffect();
                }
                OnPanelDone(panel);
            },
            () => OnPanelDone(panel)));
    }

    /// <summary>
    /// code holds itemId:percent pairs split by commas, such as "Coin_4:30,Coin_5:20".
    /// </summary>
    private void AddOffSell(NotificationPanel.OffSellMessage off)
    {
        List<string> ids = new List<string>();
        List<int> percents = new List<int>();
        string[] pairs = off.code.Split(',');
        for (int i = 0; i < pairs.Length; i++)
        {
            string[] pair = pairs[i].Split(':');
            int percent;
            // Malformed pairs, such as "Coin_4" or "Coin_4:x", are skipped.
            if (pair.Length == 2 && int.TryParse(pair[1].Trim(), out percent))
            {
                ids.Add(pair[0].Trim());
                percents.Add(percent);
            }
        }
        if (ids.Count == 0)
            return;
        // The discounts are applied as soon as the message arrives, before any panel shows them;
        // the panel names only the first id.
        GameManager.Ins.ApplyOffSell(ids.ToArray(), percents.ToArray());
        string firstId = ids[0];
        string title = Fa.faConvert(off.message ?? string.Empty);
        pending.Add((panel, fadeSpeed) => panel.ShowOffSell(fadeSpeed, firstId, title,
            () =>
            {
                // Taking the offer closes the whole board, even if other panels are still open.
                Close();
                GameManager.Ins.ShowPurchaseMenu();
            },
            () => OnPanelDone(panel)));
    }

    /// <summary>
    /// Runs before the panel hides itself, so the panel that is closing is not counted.
    /// </summary>
    private void OnPanelDone(NotificationPanel closing)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] != closing && panels[i].Activation)
                return;
        }
        Close();
    }

    private void Close()
    {
        Activation = false;
        GameManager.Ins.blurBackground = false;
    }
}
