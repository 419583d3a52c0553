/*
 * Keeps the player's persistent data in PlayerPrefs and a save file managed through DataStore, and
 * supplies shared fade and delay coroutines. Awake sets the static Ins and runs CheckData.
 * CheckData seeds defaults on first run, rebuilds the save file when its appId no longer matches
 * the one in PlayerPrefs, and migrates pack data when the stored version differs from
 * bundleVersion. Coins and stars are never stored as plain counts: each is stored as (count +
 * 4713) × 10 plus a random digit, and every reader and writer goes through the matching encode or
 * decode. Most setters flush with PlayerPrefs.Save right away.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainData : MonoBehaviour
{
    public static MainData Ins { get; private set; }
    #region SaveKey
    /// <summary>
    /// Offset added to coin and star counts before they are stored. A raw 47130 decodes to zero:
    /// 47130 / 10 = 4713, and 4713 − 4713 = 0.
    /// </summary>
    const int myZero = 4713;
    const string coinText = "Coin";
    const string starText = "Star";
    const string userNameKey = "karbarName";
    const string userIdKey = "karbarId";
    const string giftKey = "GiftKey";
    const string appIdKey = "codeApp";
    const string firstToturailKey = "fisrtT";
    const string secondToturailKey = "secondT";
    const string thirdToturailKey = "thirdT";
    const string versionKey = "versionKey";
    const string presentKey = "presentKey";
    const string dailyPresentKey = "DailyPresentKey";
    const string soundKey = "soundKey";
    const string vipKey = "vipKey";
    const string premiumKey = "preKey";
    #endregion
    public Prefabs prefabs;
    /// <summary>
    /// CheckData compares this with the stored versionKey to decide whether to migrate. Being
    /// serialized, the inspector value replaces the 12.
    /// </summary>
    [SerializeField]
    int bundleVersion = 12;
    public const string Market = "cafebazaar";
    #region PremiumVersion
    /// <summary>
    /// True only when the stored int is exactly 83, so a missing key (read as 0) means false. The
    /// setter does not call Save.
    /// </summary>
    public static bool PremiumState
    {
        get {
            bool premiumState = PlayerPrefs.GetInt(premiumKey) == 83;
            return premiumState;
        }
        set {
            PlayerPrefs.SetInt(premiumKey, value ? 83 : -10);
        }
    }
    #endregion
    #region Present
    /// <summary>
    /// These codes are stored as raw ints. A missing key reads as 0, although CheckData seeds
    /// presentKey to -1.
    /// </summary>
    public static int OrdinaryPresentCode {
        get
        {
            return PlayerPrefs.GetInt(presentKey);
        }
        set
        {
            PlayerPrefs.SetInt(presentKey, value);
            PlayerPrefs.Save();
        }
    }
    public static int DailyPresentCode {
        get
        {
            return PlayerPrefs.GetInt(dailyPresentKey);
        }
        set
        {
            PlayerPrefs.SetInt(dailyPresentKey, value);
            PlayerPrefs.Save();
        }
    }
    public static int VIPPresentCode {
        get
        {
            return PlayerPrefs.GetInt(vipKey);
        }
        set
        {
            PlayerPrefs.SetInt(vipKey, value);
            PlayerPrefs.Save();
        }
    }
    #endregion
    #region CoinLogic
    /// <summary>
    /// Each coin id becomes its own key, named by its decimal digits. IsCoinIdSigned only checks
    /// whether the key exists, so the stored 1 is never read.
    /// </summary>
    public static void SignCoinId(int coinId)
    {
        PlayerPrefs.SetInt(Convert.ToString(coinId), 1);
    }
    public static bool IsCoinIdSigned(int coinId)
    {
        return PlayerPrefs.HasKey(Convert.ToString(coinId));
    }
    /// <summary>
    /// Decodes the stored value: for example raw 47257 → 4725 → 4725 − 4713 = 12 stars. A missing
    /// key gives 0.
    /// </summary>
    public static int GetStarCount
    {
        get
        {
            int starState = 0;
            if (PlayerPrefs.HasKey(starText))
            {
                var rowValue = PlayerPrefs.GetInt(starText);
                rowValue /= 10;
                starState = rowValue - myZero;
            }
            return starState;
        }
    }
    /// <summary>
    /// GetStarLastValue returns count + 4713, so adding value and re-encoding keeps the offset. For
    /// example 12 stars (4725) plus 3 gives 4728, stored as 47280 + a digit from 1 to 9. The random
    /// digit is dropped by the integer division when the value is read. There is no clamp, so
    /// RemoveStar can take the count below zero.
    /// </summary>
    public static void AddStar(int value)
    {
        var rowValue = GetStarLastValue();
        var newValue = rowValue + value;
        newValue = newValue * 10 + UnityEngine.Random.Range(1, 10);
        PlayerPrefs.SetInt(starText, newValue);
        PlayerPrefs.Save();
    }
    public static void RemoveStar(int value)
    {
        var rowValue = GetStarLastValue();
        var newValue = rowValue - value;
        newValue = newValue * 10 + UnityEngine.Random.Range(1, 10);
        PlayerPrefs.SetInt(starText, newValue);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Seeds the encoding of zero when the key is missing, so the additions above start from 0
    /// stars.
    /// </summary>
    static int GetStarLastValue()
    {
        if (!PlayerPrefs.HasKey(starText))
        {
            PlayerPrefs.SetInt(starText, 47130);
            PlayerPrefs.Save();
        }
        var rowValue = PlayerPrefs.GetInt(starText);
        return rowValue / 10;
    }
    public static int GetCoinCount
    {
        get
        {
            int coinState = 0;
            if (PlayerPrefs.HasKey(coinText))
            {
                var rowValue = PlayerPrefs.GetInt(coinText);
                rowValue /= 10;
                coinState = rowValue - myZero;
            }
            return coinState;
        }
    }
    public static void AddCoin(int value)
    {
        var rowValue = GetCoinLastValue();
        var newValue = rowValue + value;
        // Caps the offset value at 1004712, which is 999,999 coins. Times 10 plus a digit, that
        // stays below int.MaxValue.
        newValue = Mathf.Min(1004712, newValue);
        newValue = newValue * 10 + UnityEngine.Random.Range(1, 10);
        PlayerPrefs.SetInt(coinText, newValue);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// No lower bound: removing more coins than are held stores a negative count.
    /// </summary>
    public static void RemoveCoin(int value)
    {
        var rowValue = GetCoinLastValue();
        var newValue = rowValue - value;
        newValue = newValue * 10 + UnityEngine.Random.Range(1, 10);
        PlayerPrefs.SetInt(coinText, newValue);
        PlayerPrefs.Save();
    }
    static int GetCoinLastValue()
    {
        if (!PlayerPrefs.HasKey(coinText))
        {
            PlayerPrefs.SetInt(coinText, 47130);
            PlayerPrefs.Save();
        }
        var rowValue = PlayerPrefs.GetInt(coinText);
        return rowValue / 10;
    }
    #endregion
    #region UserManager
    /// <summary>
    /// Returns an empty string when no name has been stored.
    /// </summary>
    public static string GetProfileName()
    {
        var userName = string.Empty;
        if (PlayerPrefs.HasKey(userNameKey))
        {
            userName = PlayerPrefs.GetString(userNameKey);
        }
        return userName;
    }
    /// <summary>
    /// Always returns true.
    /// </summary>
    public static bool SetProfileName(string userName)
    {
        PlayerPrefs.SetString(userNameKey, userName);
        PlayerPrefs.Save();
        return true;
    }
    public static void SetUserId(int userId)
    {
        PlayerPrefs.SetInt(userIdKey, userId);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Returns -100 when no id has been stored.
    /// </summary>
    public static int GetUserId()
    {
        int userId = -100;
        if (PlayerPrefs.HasKey(userIdKey))
        {
            userId = PlayerPrefs.GetInt(userIdKey);
        }
        return userId;
    }
    /// <summary>
    /// Writes 1000. GetGiftState is true only for -1000, the value CheckData seeds on first run, so
    /// after this call it returns false.
    /// </summary>
    public static void UseGift()
    {
        PlayerPrefs.SetInt(giftKey, 1000);
        PlayerPrefs.Save();
    }
    public static bool GetGiftState()
    {
        bool state = PlayerPrefs.GetInt(giftKey) == -1000;
        return state;
    }
    /// <summary>
    /// Returns 0 until CreateSaveData stores an appId.
    /// </summary>
    public static int GetAppId()
    {
        return PlayerPrefs.GetInt(appIdKey);
    }
    #endregion
    #region ToturilManager
    /// <summary>
    /// Each flag is true once its key holds any nonzero value; the Sign methods write 5000, and
    /// CheckData seeds 0.
    /// </summary>
    public static bool IsFristToturialUse => PlayerPrefs.GetInt(firstToturailKey) != 0;
    public static bool IsSecondToturialUse => PlayerPrefs.GetInt(secondToturailKey) != 0;
    public static bool IsThirdToturialUse => PlayerPrefs.GetInt(thirdToturailKey) != 0;
    public static void SignFirstToturial()
    {
        PlayerPrefs.SetInt(firstToturailKey, 5000);
        PlayerPrefs.Save();
    }
    public static void SignSecondToturial()
    {
        PlayerPrefs.SetInt(secondToturailKey, 5000);
        PlayerPrefs.Save();
    }
    public static void SignThirdToturial()
    {
        PlayerPrefs.SetInt(thirdToturailKey, 5000);
        PlayerPrefs.Save();
    }
    #endregion
    #region CreateSaveGameData
    /// <summary>
    /// Clears meta play, stars, name and user id, then picks a new appId from 1 to 511 (the upper
    /// bound of the int Random.Range is exclusive). That appId is written both to PlayerPrefs and
    /// into the new save and meta play state, and CheckData later compares the two to tell whether
    /// the file belongs to this install.
    /// </summary>
    void CreateSaveData()
    {
        DataStore.DeleteMetaPlay();
        PlayerPrefs.DeleteKey(starText);
        PlayerPrefs.DeleteKey(userNameKey);
        PlayerPrefs.DeleteKey(userIdKey);
        var appId = UnityEngine.Random.Range(1, 512);
        var packasset = DataStore.LoadPackAsset();
        var saveData = new GamepalyData.SaveGame(packasset, appId);
        PlayerPrefs.SetInt(appIdKey, appId);
        DataStore.Create(saveData, "GameData");
        var metaPlay = new GamepalyData.MetaPlayState(appId);
        DataStore.CreateMetaPlay(metaPlay);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Adds an entry for each pack name missing from the save, then moves lastLockPack back by 4
    /// with a floor of 0: for example 6 becomes 2 and 3 becomes 0.
    /// </summary>
    void InitlilizePackData(GamepalyData.PackData[] packages, GamepalyData.SaveGame saveData)
    {
        for (int i = 0; i < packages.Length; i++)
        {
            if (!saveData.IsPackExist(packages[i].name))
            {
                saveData.AddNewPack(packages[i].name);
            }
        }
        var lastLockPack = saveData.lastLockPack - 4;
        lastLockPack = Mathf.Max(0, lastLockPack);
        saveData.lastLockPack = lastLockPack;
    }
    /// <summary>
    /// Rebuilds pack progress from the table saves, using the MetaGroup resource to map each pack
    /// name to its table ids. It sums the completed tables and, if that sum exceeds the current
    /// stars, awards the difference as stars plus 10 coins each: for example 30 done tables and 25
    /// stars give +5 stars and +50 coins.
    /// </summary>
    void FixPackSave(GamepalyData.PackData[] packData, GamepalyData.SaveGame save)
    {
        save.lastLockPack = 0;
        int numberOfCompeletePack = 0;
        TextAsset metaGroupText = Resources.Load("MetaGroup") as TextAsset;

        var tableToPack = DataStore.LoadMetaGroupFromDic(metaGroupText.bytes);
        for (int i = 0; i < packData.Length; i++)
        {
            int[] tableGroup = null;
            tableToPack.TryGetValue(packData[i].name, out tableGroup);
            numberOfCompeletePack += FixPack(save, packData[i].name, tableGroup);
        }
        int starCount = MainData.GetStarCount;
        var remainedStar = numberOfCompeletePack - starCount;
        if (remainedStar > 0)
        {
            AddStar(remainedStar);
            AddCoin(remainedStar * 10);
        }
    }
    /// <summary>
    /// When every listed table is done, the pack state is set to 20; the done count is recorded
    /// either way.
    /// </summary>
    int FixPack(GamepalyData.SaveGame save, string packName, int[] tableList)
    {
        GamepalyData.PackState packState = null;
        save.GetPackState().TryGetValue(packName, out packState);
        int numberOfDoneTable = GetCompeleteTableCount(save, tableList);
        if (numberOfDoneTable == tableList.Length)
        {
            packState.stateValue = 20;
        }
        save.SetCompleteCount(numberOfDoneTable, packName);
        return numberOfDoneTable;
    }
    /// <summary>
    /// A table counts only if it is present in tableSave and every questionState entry is true, so
    /// a table with an empty array counts as complete. Complete tables get CompleteButton and the
    /// rest are Reset; ids with no save entry are skipped.
    /// </summary>
    int GetCompeleteTableCount(GamepalyData.SaveGame saveData, int[] tableId)
    {
        var count = 0;
        for (int i = 0; i < tableId.Length; i++)
        {
            GamepalyData.TableSaveData table = null;
            if (saveData.tableSave.TryGetValue((short)tableId[i], out table))
            {
                bool compelete = true;
                for (int j = 0; j < table.questionState.Length; j++)
                {
                    if (!table.questionState[j])
                    {
                        compelete = false;
                        break;
                    }
                }
                if (compelete)
                {
                    table.CompleteButton();
                    count++;
                }
                else
                {
                    table.Reset();
                }
            }
        }
        return count;
    }
    #endregion
    /// <summary>
    /// The order of steps matters. A missing coin key is treated as a fresh install, and its branch
    /// deletes the save file and meta play so that the next check recreates them.
    /// </summary>
    void CheckData()
    {
        if (!PlayerPrefs.HasKey(firstToturailKey))
        {
            PlayerPrefs.SetInt(firstToturailKey, 0);
            PlayerPrefs.SetInt(secondToturailKey, 0);
            PlayerPrefs.SetInt(thirdToturailKey, 0);
        }
        if (!PlayerPrefs.HasKey(coinText))
        {
            PlayerPrefs.SetInt(versionKey, bundleVersion);
            // Seeds zero and then adds 600: 4713 + 600 = 5313, stored as 53130 + a digit, which
            // decodes to 600 coins.
            PlayerPrefs.SetInt(coinText, 47130);
            AddCoin(600);
            DataStore.DeleteFile("GameData");
            DataStore.DeleteMetaPlay();
        }
        if (!DataStore.IsDataExist("GameData"))
        {
            CreateSaveData();
        }
        else
        {
            var data = DataStore.LoadData<GamepalyData.SaveGame>("GameData");
            // A save whose appId differs from the one in PlayerPrefs is discarded and rebuilt.
            if (PlayerPrefs.GetInt(appIdKey) != data.appId)
            {
                DataStore.DeleteFile("GameData");
                CreateSaveData();
            }
            else if (bundleVersion != PlayerPrefs.GetInt(versionKey))
            {
                // Version change: adds missing packs, adjusts lastLockPack, saves the file and
                // stores the new version. Only when bundleVersion is 54 are the packs at indices
                // 46 and 41 raised to state 10, and only if the star count reaches their StarCost
                // and their state is below 10.
                var packData = DataStore.LoadPackAsset();
                InitlilizePackData(packData, data);
                if (bundleVersion == 54)
                {
                    if (MainData.GetStarCount >= packData[46].StarCost && data.GetPackState(packData[46].name) < 10)
                    {
                        data.ChangeCategoryState(10, packData[46].name);
                    }
                    if (MainData.GetStarCount >= packData[41].StarCost && data.GetPackState(packData[41].name) < 10)
                    {
                        data.ChangeCategoryState(10, packData[41].name);
                    }
                }
                DataStore.SaveData(data, "GameData");
                PlayerPrefs.SetInt(versionKey, bundleVersion);
            }
        }
        // Seeds each remaining key only if it is absent, so existing values are kept.
        if (!PlayerPrefs.HasKey(starText))
        {
            PlayerPrefs.SetInt(starText, 47130);
        }
        if (!PlayerPrefs.HasKey(giftKey))
        {
            PlayerPrefs.SetInt(giftKey, -1000);
        }
        if (!PlayerPrefs.HasKey(presentKey))
        {
            PlayerPrefs.SetInt(presentKey, -1);
        }
        if (!PlayerPrefs.HasKey(soundKey))
        {
            PlayerPrefs.SetInt(soundKey, 0);
        }
        PlayerPrefs.Save();
    }
    #region Unity
    /// <summary>
    /// CheckData runs here, so Ins and the seeded data exist once Awake has finished.
    /// </summary>
    void Awake()
    {
        Application.runInBackground = true;
        Ins = this;
        CheckData();
    }
    #endregion
    #region DataBake
    /// <summary>
    /// Deletes the stored meta play, then builds a new one in memory with 80 tables. Each table
    /// gets a seven-entry state with only the first entry true and the current date. The result is
    /// returned; this method does not store it.
    /// </summary>
    public static GamepalyData.MetaPlayState BakeFakeMetaPlay(int appId)
    {
        DataStore.DeleteMetaPlay();
        var metaPlay = new GamepalyData.MetaPlayState(appId);
        GamepalyData.PlayState[] table = new GamepalyData.PlayState[80];
        for (int i = 0; i < table.Length; i++)
        {
            table[i] = new GamepalyData.PlayState(i);
            table[i].state = new bool[7];
            table[i].state[0] = true;
            table[i].date = System.DateTime.Now;
            metaPlay.SetTableState(table[i]);
        }
        return metaPlay;
    }
    #endregion
    #region AniamtionRegion
    /// <summary>
    /// Queues action on the thread pool, waits joinAfter seconds, then blocks on waitHandle until
    /// it is signaled, and signals it again afterwards.
    /// </summary>
    public static IEnumerator AsyncAction(float joinAfter, EventWaitHandle waitHandle,WaitCallback action)
    {
        ThreadPool.QueueUserWorkItem(action);
        yield return new WaitForSeconds(joinAfter);
        waitHandle.WaitOne();
        waitHandle.Set();
    }
    /// <summary>
    /// Calls action once, after delayTime seconds.
    /// </summary>
    public static IEnumerator DelayAction(float delayTime, Action action)
    {
        yield return new WaitForSeconds(delayTime);
        action();
    }
    /// <summary>
    /// Scale grows from 0 to 1 with time, and alpha runs 0.25 ahead of it. At speed 4 this takes
    /// about 0.25 s. The end values are then set exactly.
    /// </summary>
    public static IEnumerator FadeIn(float speed, CanvasGroup group)
    {
        group.gameObject.SetActive(true);
        float time = 0;
        var T = group.transform;
        T.localScale = new Vector3(time, time, 1);
        while (time < 1)
        {
            yield return null;
            time += Time.deltaTime * speed;
            group.alpha = time + 0.25f;
            T.localScale = new Vector3(time, time, 1);
        }
        group.alpha = 1;
        T.localScale = new Vector3(1, 1, 1);
    }
    public static IEnumerator FadeIn(float speed, CanvasGroup group, Action OnDone)
    {
        group.gameObject.SetActive(true);
        float time = 0;
        var T = group.transform;
        T.localScale = new Vector3(time, time, 1);
        while (time < 1)
        {
            yield return null;
            time += Time.deltaTime * speed;
            group.alpha = time + 0.25f;
            T.localScale = new Vector3(time, time, 1);
        }
        group.alpha = 1;
        T.localScale = new Vector3(1, 1, 1);
        OnDone();
    }
    /// <summary>
    /// Starts from the current alpha, stops once it falls below 0.05 and snaps to zero. onDone is
    /// called before the object is deactivated. The overload below uses a 0.1 threshold and takes
    /// no callback.
    /// </summary>
    public static IEnumerator FadeOut(float speed, CanvasGroup group, Action onDone)
    {
        float time = group.alpha;
        var T = group.transform;
        T.localScale = new Vector3(time, time, 1);
        while (time > 0.05f)
        {
            yield return null;
            time -= Time.deltaTime * speed;
            group.alpha = time;
            T.localScale = new Vector3(time, time, 1);
        }
        group.alpha = 0;
        T.localScale = new Vector3(0, 0, 1);
        onDone();
        group.gameObject.SetActive(false);
    }
    public static IEnumerator FadeOut(float speed, CanvasGroup group)
    {
        float time = group.alpha;
        var T = group.transform;
        T.localScale = new Vector3(time, time, 1);
        while (time > 0.1f)
        {
            yield return null;
            time -= Time.deltaTime * speed;
            group.alpha = time;
            T.localScale = new Vector3(time, time, 1);
        }
        group.alpha = 0;
        T.localScale = new Vector3(0, 0, 1);
        group.gameObject.SetActive(false);
    }
    #endregion
    #region Sound
    /// <summary>
    /// A missing key reads as 0, so sound counts as on by default. Turning it off writes 2.
    /// </summary>
    public static bool GetSoundState
    {
        get
        {
            bool state = PlayerPrefs.GetInt(soundKey) == 0;
            return state;
        }
        set
        {
            var state = value ? 0 : 2;
            PlayerPrefs.SetInt(soundKey, state);
            PlayerPrefs.Save();
        }
    }
    #endregion
}
