/*
 * Drives two request flows from this panel. In the first, ShowCreationPanel stores the sign-up
 * domain and OK sends the trimmed name; on success the id and name go to MainData and GameManager
 * is asked to open the leaderboard. In the second, ShowWaitForLeaderboard posts the star count
 * and, only if that succeeds, fetches the three boards for GameManager. Initilize must run first,
 * since Open fades the CanvasGroup it fetches. Each request waits through WaitFor, and Parse turns
 * a timeout, an HTTP error or bad JSON into null, which both flows show as a connection failure.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user panel: signs a new player up by name, then sends the stars and fetches the
/// leaderboard. Its requests run as its own coroutines, so it is active while they run.
/// </summary>
public class UserManager : MonoBehaviour
{
    /// <summary>
    /// Seconds a request may take.
    /// </summary>
    public float waitTime = 10;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private GameObject creationPart;
    [SerializeField]
    private InputField nameField;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Text creationMessage;
    [SerializeField]
    private GameObject waitPart;
    [SerializeField]
    private Text waitMessage;

    /// <summary>
    /// Set only by ShowCreationPanel and read only by SignUp.
    /// </summary>
    private string domain;

    #region Property
    public bool Activation
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
    public CanvasGroup Group { get; private set; }
    #endregion

    public void Initilize(Action onCancel)
    {
        Group = GetComponent<CanvasGroup>();
        cancelButton.onClick.AddListener(() => onCancel());
        okButton.onClick.AddListener(OnOk);
    }

    public void ShowCreationPanel(string domain)
    {
        this.domain = domain;
        Open();
        creationPart.SetActive(true);
        waitPart.SetActive(false);
        // Resetting the button and texts makes a panel reopened after a failure start clean.
        okButton.interactable = true;
        nameField.text = string.Empty;
        creationMessage.text = string.Empty;
    }

    public void ShowWaitForLeaderboard(string scoreDomain, string boardDomain, int count, int userId)
    {
        Open();
        creationPart.SetActive(false);
        waitPart.SetActive(true);
        waitMessage.text = Fa.faConvert("لطفا صبر کنید ...");
        // The star count is read at call time; with userId 7 and 12 stars this gives
        // "{scoreDomain}/score?id=7&score=12".
        string scoreUrl = string.Format("{0}/score?id={1}&score={2}", scoreDomain, userId, MainData.GetStarCount);
        string boardUrl = string.Format("{0}/leaderboard?id={1}&count={2}", boardDomain, userId, count);
        StartCoroutine(LoadLeaderboard(scoreUrl, boardUrl));
    }

    private void Open()
    {
        // The fade only runs when the panel was hidden, so moving from sign-up to waiting keeps it
        // shown without a second fade.
        if (!Activation)
        {
            Activation = true;
            StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, Group));
        }
    }

    private void OnOk()
    {
        // The name is trimmed, so a name of only spaces counts as empty.
        string name = nameField.text == null ? string.Empty : nameField.text.Trim();
        if (name.Length == 0)
        {
            creationMessage.text = Fa.faConvert("لطفا نام خود را وارد کنید");
            return;
        }
        // Disabling OK keeps a second tap from starting another sign-up; it is enabled again only
        // on failure.
        okButton.interactable = false;
        creationMessage.text = Fa.faConvert("لطفا صبر کنید ...");
        StartCoroutine(SignUp(name));
    }

    private IEnumerator SignUp(string name)
    {
        // EscapeDataString lets spaces and non-ASCII letters travel inside the query string.
        WWW request = new WWW(domain + "/signup?name=" + Uri.EscapeDataString(name));
        yield return StartCoroutine(WaitFor(request));
        SignUpClass user = Parse<SignUpClass>(request);
        if (user == null)
        {
            okButton.interactable = true;
            creationMessage.text = Fa.faConvert("ارتباط با سرور برقرار نشد");
            yield break;
        }
        MainData.SetUserId(user.userId);
        MainData.SetProfileName(name);
        GameManager.Ins.TryOpenLeaderborad();
    }

    private IEnumerator LoadLeaderboard(string scoreUrl, string boardUrl)
    {
        WWW score = new WWW(scoreUrl);
        yield return StartCoroutine(WaitFor(score));
        LeaderboardPack pack = null;
        // The board is requested only after the score request succeeded; a failed score goes
        // straight to the failure path.
        if (IsDone(score))
        {
            WWW board = new WWW(boardUrl);
            yield return StartCoroutine(WaitFor(board));
            pack = Parse<LeaderboardPack>(board);
        }
        // All three boards must be present; a partial pack counts as a failure.
        if (pack == null || pack.leaderboard == null || pack.mleaderboard == null || pack.wleaderboard == null)
        {
            waitMessage.text = Fa.faConvert("ارتباط با سرور برقرار نشد");
            // The message stays for 2 s. The blur is cleared here because the panel closes without
            // the leaderboard opening.
            yield return new WaitForSeconds(2f);
            Activation = false;
            GameManager.Ins.blurBackground = false;
            yield break;
        }
        Activation = false;
        GameManager.Ins.SetLeaderborad(pack);
    }

    /// <summary>
    /// Waits until the request is done or waitTime seconds of real time have passed.
    /// </summary>
    private IEnumerator WaitFor(WWW request)
    {
        System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
        // Stopwatch counts real time, independent of Time.timeScale. With waitTime 10 and no reply
        // it returns after about 10 s with the request unfinished, so IsDone is false.
        while (!request.isDone && watch.Elapsed.TotalSeconds < waitTime)
        {
            yield return null;
        }
    }

    private static bool IsDone(WWW request)
    {
        // A finished request with a non-empty error counts as failed.
        return request.isDone && string.IsNullOrEmpty(request.error);
    }

    private static T Parse<T>(WWW request) where T : class
    {
        if (!IsDone(request))
            return null;
        try
        {
            // A body of JSON null also yields null here.
            return JsonConvert.DeserializeObject<T>(request.text);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
