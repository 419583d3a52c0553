/*
 * Drives the main menu through SceneTest's helpers: buying packs, the coin shop, the video ad,
 * Back and Escape, the rate popup, the sound switch, the save checks at start and unlocking every
 * pack. Tests read the printed screen, where each pack's entry begins with its name, and a red
 * color tag marks a locked pack. Pack and ClickPack find entries by the name after faConvert, and
 * Solve clicks pairs of pieces by index. Coin counts are traced from the 600 a new save starts
 * with.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GamepalyData;
using UnityEngine;
using Xunit;

public class MenuJobTests : SceneTest
{
    /// <summary>
    /// Indices into the option buttons of tables 1 and 2. Solve clicks them two at a time, so 14
    /// entries make seven answers each.
    /// </summary>
    static readonly int[] Table1 = { 2, 12, 1, 7, 19, 4, 17, 3, 9, 8, 10, 6, 18, 16 };
    static readonly int[] Table2 = { 10, 11, 19, 12, 2, 0, 9, 8, 14, 16, 3, 7, 13, 15 };

    /// <summary>
    /// Returns a pack's entry from the screen: an optional red tag, then the name, then everything
    /// up to the next bracketed index. Callers match that text for the pack's count and images.
    /// </summary>
    string Pack(string name)
    {
        return Regex.Match(Screen(), ": (<color=red>)?" + Regex.Escape(name.faConvert()) + "[^[]*").Value;
    }

    void ClickPack(string name)
    {
        // Screen lines look like "[n] Category Button(Clone): name". The captured n is the index
        // Click takes, and the red tag is allowed so that locked packs are found too.
        Match match = Regex.Match(Screen(), @"\[(\d+)\] Category Button\(Clone\): (<color=red>)?" + Regex.Escape(name.faConvert()));
        Assert.True(match.Success, lastScreen);
        Click(match.Groups[1].Value);
        Wait(1);
    }

    void Solve(int table, int[] pieces)
    {
        // Loads the table data from the tables TextAsset and takes the option labels of the given
        // table.
        string[] options = DataStore.LoadTableFromDic((Resources.Load("tables") as TextAsset).bytes, "")[table].optionButton;
        for (int i = 0; i < pieces.Length; i += 2)
        {
            // Before each pair, waits up to 90 calls of Wait(1) for game.IgnorePanelState to
            // clear, so both clicks go to a panel that takes input again.
            for (int wait = 0; wait < 90 && game.IgnorePanelState; wait++)
            {
                Wait(1);
            }
            ClickLabel(options[pieces[i]]);
            ClickLabel(options[pieces[i + 1]]);
        }
    }

    [Fact]
    public void BuyPackWithCoinsAndFreePackAtStart()
    {
        StartGame();
        // A new save has the gift pack open, with state 10, a 0/1 count and the new image.
        Assert.Matches(@"^: \S+\s+text: \S+\s+text: 0/1\s+image: open\s+image: new\s", Pack("هدیه"));
        Assert.Equal(10, GameManager.saveData.GetPackState("هدیه"));

        // 600 - 400 leaves 200 coins, below the 300 the prompt asks for. So Yes must show the
        // not-enough message, charge nothing and leave the pack red.
        MainData.RemoveCoin(400);
        ClickPack("دانش");
        Assert.True(OnScreen("آیا می خواهید این مجموعه را با 300 سکه باز کنید؟"));
        Click("Yes");
        Wait(1);
        Assert.True(OnScreen("شما سکه کافی برای باز کردن این مجموعه را ندارید"));
        Click("No");
        Wait(1);
        Assert.Equal(200, MainData.GetCoinCount);
        Assert.StartsWith(": <color=red>", Pack("دانش"));

        // 200 + 400 = 600. Buying costs 300 and leaves 300, while the pack briefly shows locked
        // before it opens.
        MainData.AddCoin(400);
        ClickPack("دانش");
        Click("Yes");
        Assert.Contains("image: locked", Pack("دانش"));
        Wait(2);
        Assert.Matches(@"^: \S+\s+text: \S+\s+text: 0/1\s+image: open\s", Pack("دانش"));
        Assert.Equal(300, MainData.GetCoinCount);
        // The pack's state of 10 is read back from the GameData file after pool work finishes, so
        // the purchase must have been written to disk.
        WaitForPoolWork();
        Assert.Equal(10, DataStore.LoadData<SaveGame>("GameData").GetPackState("دانش"));
        ClickPack("دانش");
        Assert.True(OnScreen("مجموعه جدول دانش"));
    }

    [Fact]
    public void CoinShopBuysThroughTheMarketAndGoesBack()
    {
        StartGame();
        Open("آغاز", 1);
        Click("Hint");
        Wait(1);
        Click("Shop");
        Wait(1);
        Assert.Contains("did not land", Command("click Clue 2"));
        // Without PayNextPurchase the market does not pay: the purchase ends with no coins added,
        // and the count stays at 600.
        Click("Buy Coin_1");
        Wait(0.1f);
        Assert.False(PurchaseManager.IsPurchasing);
        Assert.Equal(600, MainData.GetCoinCount);
        // With the next purchase paid, Coin_2 adds 250: 600 + 250 = 850, and the shown count
        // follows.
        Soomla.Store.StoreInventory.PayNextPurchase();
        Click("Buy Coin_2");
        Wait(0.1f);
        Assert.False(PurchaseManager.IsPurchasing);
        Assert.Equal(850, MainData.GetCoinCount);
        Assert.Contains("text: 850", Screen());
        // Back from the shop returns to the hint screen it came from, with Clue 2 still listed.
        Click("Back");
        Wait(1);
        Assert.DoesNotContain("Buy Coin", Screen());
        Assert.Contains("] Clue 2:", lastScreen);

        for (int i = 0; i < 3; i++)
        {
            Click("Back");
            Wait(1);
        }
        // 850 - 700 leaves 150, too few for the 300 pack. The first Yes tries to buy and the
        // second answers the not-enough prompt, which opens the shop from the menu. Back then
        // lands on the menu again.
        MainData.RemoveCoin(700);
        ClickPack("دانش");
        Click("Yes");
        Wait(1);
        Click("Yes");
        Wait(1);
        Assert.Contains("Buy Coin_1", Screen());
        Click("Back");
        Wait(1);
        Assert.DoesNotContain("Buy Coin", Screen());
        ClickPack("آغاز");
        Assert.Contains("] Table 1:", Screen());
    }

    [Fact]
    public void VideoAdGivesCoins()
    {
        StartGame();
        ClickPack("آغاز");
        Click("Ad");
        Wait(0.5f);
        Assert.Equal(650, MainData.GetCoinCount);
        Assert.Contains("text: 650", Screen());
    }

    [Fact]
    public void BackLeavesEachScreenAndQuitsFromTheMainMenu()
    {
        StartGame();
        ClickPack("آغاز");
        // Escape must act as Back on every screen: table list, clue, shop, hint. At the main menu
        // it asks to quit instead.
        Command("key Escape");
        Wait(1);
        Assert.DoesNotContain("] Table 1:", Screen());
        Open("آغاز", 1);
        Click("Hint");
        Wait(1);
        Assert.Contains("] Clue 1:", Screen());
        Command("key Escape");
        Wait(1);
        Assert.DoesNotContain("] Clue 1:", Screen());
        Assert.Contains("] Hint:", lastScreen);
        Click("Shop");
        Wait(1);
        Command("key Escape");
        Wait(1);
        Assert.DoesNotContain("Buy Coin", Screen());
        Assert.Contains("] Hint:", lastScreen);
        Click("Back");
        Wait(1);
        Assert.DoesNotContain("] Hint:", Screen());
        Assert.Contains("] Table 1:", lastScreen);
        Click("Back");
        Wait(1);
        Assert.DoesNotContain("] Table 1:", Screen());

        string quit = "آیا می خواهید از بازی خارج شوید؟";
        Command("key Escape");
        Wait(1);
        Assert.True(OnScreen(quit));
        Click("No");
        Wait(1);
        Assert.False(OnScreen(quit));
        // Answering No to the quit prompt must leave Player.HasQuit unset. Only Yes sets it.
        Assert.False(Player.HasQuit);
        Command("key Escape");
        Wait(1);
        Click("Yes");
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void RatePopupAtTheFourthStarGivesTheGiftOnce()
    {
        string rate = "آیا مایل هستید به بازی امتیاز دهید و 200 سکه هدیه بگیرید؟";
        StartGame();
        // Three stars added before solving table 1 make its star the fourth. The rate popup then
        // shows between 1.5 and 2.5 seconds after the last piece, and table 1 has paid 20 coins:
        // 600 + 20 = 620.
        MainData.AddStar(3);
        Open("آغاز", 1);
        Solve(1, Table1);
        Wait(1.5f);
        Assert.False(OnScreen(rate));
        Wait(1);
        Assert.True(OnScreen(rate));
        Assert.Equal(620, MainData.GetCoinCount);
        // Yes pays the 200-coin gift: 620 + 200 = 820.
        Click("Yes");
        Wait(1);
        Assert.Equal(820, MainData.GetCoinCount);
        Assert.False(OnScreen(rate));

        Wait(5);
        // Three more stars plus table 2 reach 8. The popup must not return, and only table 2's 20
        // coins are added: 820 + 20 = 840.
        MainData.AddStar(3);
        Click("Table 2");
        Wait(1);
        Solve(2, Table2);
        Wait(3);
        Assert.Equal(8, MainData.GetStarCount);
        Assert.False(OnScreen(rate));
        Assert.Equal(840, MainData.GetCoinCount);
    }

    [Fact]
    public void SoundSwitchIsKeptAcrossStarts()
    {
        StartGame();
        Assert.Contains("sound: main-music volume 1", Screen());
        // The Sound switch sets main-music volume to 0 and shows sound-off. The restart below must
        // keep that setting.
        Click("Sound");
        Assert.Contains("sound: main-music volume 0", Screen());
        Assert.Contains("image: sound-off", lastScreen);
        Restart();
        Assert.Contains("sound: main-music volume 0", Screen());
        Click("Sound");
        Assert.Contains("sound: main-music volume 1", Screen());
    }

    [Fact]
    public void SaveChecksAtStartRebuildOrMigrateTheSave()
    {
        StartGame();
        GameManager.UnlockCategory("دانش");
        MainData.AddStar(2);
        Wait(2);
        // A codeApp of 0 makes the next start rebuild the save. Stars drop to 0, appId is set from
        // MainData.GetAppId, and the bought pack is locked again.
        PlayerPrefs.SetInt("codeApp", 0);
        PlayerPrefs.Save();
        Restart();
        Assert.Equal(0, MainData.GetStarCount);
        Assert.Equal(MainData.GetAppId(), GameManager.saveData.appId);
        Assert.StartsWith(": <color=red>", Pack("دانش"));

        MainData.AddStar(1);
        // quit and WaitForPoolWork leave the save on disk before the test edits it.
        Command("quit");
        WaitForPoolWork();
        SaveGame save = DataStore.LoadData<SaveGame>("GameData");
        // The edited save lacks the English pack and has lastLockPack 3. The start checks must add
        // English back as open (10) and keep lastLockPack.
        save.GetPackState().Remove("English");
        save.lastLockPack = 3;
        DataStore.SaveData(save, "GameData");
        // Builds a new scene but sets MainData's private bundleVersion to 13 before Player.Begin.
        // The start checks must run with that version and store it as versionKey. MainData is
        // found through Player's private static roots list.
        Player.NewScene(dataPath);
        game = MainScene.Build();
        var roots = (List<Transform>)typeof(Player).GetField("roots", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        MainData data = roots.Select(root => root.gameObject.GetComponent<MainData>()).First(found => found != null);
        typeof(MainData).GetField("bundleVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, 13);
        Player.Begin();
        Wait(3);
        Assert.Equal(10, GameManager.saveData.GetPackState("English"));
        Assert.Equal(3, GameManager.saveData.lastLockPack);
        Assert.Equal(13, PlayerPrefs.GetInt("versionKey"));
        Assert.StartsWith(": English", Pack("English"));
    }

    [Fact]
    public void UnlockAllOpensEveryPack()
    {
        StartGame();
        // Unlocking all packs turns premium on and sets every pack to state 10. After a restart no
        // pack is drawn red.
        game.UnlockAllCategoty();
        Assert.True(MainData.PremiumState);
        Assert.All(GameManager.saveData.GetPackState().Values, state => Assert.Equal(10, state.stateValue));
        Wait(1);
        Restart();
        Assert.DoesNotContain("<color=red>", Screen());
    }
}
