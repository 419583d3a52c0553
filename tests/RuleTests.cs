/*
 * Integration tests that drive the main scene through the player's text commands and check game
 * rules. They cover the encoded coin and star storage, pack unlocking, slide menus, guess input
 * and matching, hints, shop discounts, a min-heap, save round trips and the shipped table data.
 * Each test gets its own data folder from SceneTest. The helpers are meant to be chained:
 * StartGame or Restart first, then OpenTable to reach a table, then Leave to return to the menu so
 * a second pack can be opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GamepalyData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests : SceneTest
{
    public RuleTests()
    {
        // Points the player at this test's data folder before any test body runs; StartGame points
        // it there again when it builds the scene.
        Player.NewScene(dataPath);
    }

    /// <summary>
    /// The star-driven unlock test shows that one star brings up the English category; the restart
    /// then starts again from the saved state.
    /// </summary>
    void StartWithEnglishOpen()
    {
        StartGame();
        MainData.AddStar(1);
        Restart();
    }

    void OpenTable(string pack)
    {
        ClickLabel(pack);
        Wait(1);
        Click("Table 1");
        Wait(2);
        // A visible "] Next:" entry means a tutorial slide is still open over the table, so it is
        // clicked through first.
        while (Screen().Contains("] Next:"))
            Click("Next");
        Wait(1);
    }

    void Leave()
    {
        Wait(3);
        Click("Back");
        Wait(2);
        Click("Back");
        Wait(3);
    }

    /// <summary>
    /// The raw value is (count + 4713) * 10 plus one digit from 1 to 9. For example, 600 coins are
    /// stored as 53131 to 53139. Any key other than "Coin" is checked against the star count.
    /// </summary>
    static void Stored(string key, int count)
    {
        int raw = PlayerPrefs.GetInt(key);
        Assert.Equal(count, key == "Coin" ? MainData.GetCoinCount : MainData.GetStarCount);
        Assert.Equal(count + 4713, raw / 10);
        Assert.InRange(raw % 10, 1, 9);
    }

    /// <summary>
    /// Returns each pack's state as an int, in asset order. The tests below see 0 and 10, and 20
    /// after ChangeCategoryState.
    /// </summary>
    static int[] PackStates()
    {
        return DataStore.LoadPackAsset().Select(p => (int)GameManager.saveData.GetPackState(p.name)).ToArray();
    }

    [Fact]
    public void CoinsAndStarsAreStoredOffsetWithADigitAndCoinsAreCapped()
    {
        StartGame();
        Stored("Coin", 600);
        Assert.Equal(0, MainData.GetStarCount);
        MainData.AddCoin(250);
        MainData.RemoveCoin(100);
        Stored("Coin", 750);
        MainData.AddStar(3);
        Stored("Star", 3);
        MainData.AddCoin(2000000);
        Stored("Coin", 999999);
        MainData.RemoveCoin(999999);
        Stored("Coin", 0);
    }

    [Fact]
    public void PackCostsRoundTripThroughTheirEncoding()
    {
        PackData pack = new PackData("x");
        Assert.Equal(new[] { 0, 0, 0 }, new[] { pack.CoinCost, pack.StarCost, pack.GiftCoin });
        foreach (int value in new[] { -1, 0, 1, 9, 10, 300, 123456 })
        {
            pack.CoinCost = value;
            pack.StarCost = value;
            pack.GiftCoin = value;
            Assert.Equal(new[] { value, value, value }, new[] { pack.CoinCost, pack.StarCost, pack.GiftCoin });
        }
    }

    [Fact]
    public void StarsOpenStarPacksInOrderAndPassOverCoinPacks()
    {
        StartGame();
        Assert.Equal(2, GameManager.saveData.lastLockPack);
        Assert.Equal(new[] { 10, 0, 0, 10 }, PackStates());
        MainData.AddStar(1);
        ClickLabel("آغاز");
        Wait(1);
        Click("Back");
        Wait(3);
        Assert.Equal(3, GameManager.saveData.lastLockPack);
        Assert.Equal(new[] { 10, 0, 10, 10 }, PackStates());
        Assert.Contains("] Category Button(Clone): English\n", Screen());
        MainData.SignThirdToturial();
        MainData.AddStar(5);
        ClickLabel("آغاز");
        Wait(1);
        Click("Back");
        Wait(3);
        Assert.Equal(4, GameManager.saveData.lastLockPack);
        ClickLabel("آغاز");
        Restart();
        Assert.Equal(4, GameManager.saveData.lastLockPack);
        Assert.Equal(new[] { 10, 0, 10, 10 }, PackStates());
    }

    [Fact]
    public void SlidesEndWithTheCallersActionAndListenersDoNotPileUp()
    {
        StartGame();
        // Passing true finds the menu even while it is inactive.
        SlideMenu slides = game.GetComponentInChildren<SlideMenu>(true);
        Sprite[] sprites = SpriteListData.Load(1).spriteList;
        int done = 0;
        // The menu is set up twice with different callbacks. After two Next clicks the count is 1,
        // so only one callback ran, and only once.
        slides.SetMultiSlider(sprites, () => done++);
        slides.SetMultiSlider(sprites, () => done++);
        Click("Next");
        Assert.Contains("image: tutorial1-2", Screen());
        Click("Next");
        Assert.Equal(1, done);
        Assert.False(slides.Activation);
        slides.SetSingleSlider(sprites[0], () => done++);
        Click("Next");
        Assert.Equal(2, done);
        Assert.False(slides.Activation);
    }

    [Fact]
    public void GuessesAreComparedInReadingOrderWithoutMaddaOrSpacesWithinThirtyCharacters()
    {
        StartWithEnglishOpen();
        OpenTable("آغاز");
        Gameplay play = game._gamePlay;
        InputAnswer bar = play.GetComponentInChildren<InputAnswer>();
        bar.AddNewAnswer("کت");
        Assert.Equal("اب کت ", bar.AddNewAnswer("اب"));
        bar.ResetAnswer();
        // Twenty-nine characters plus their space make 30 and are accepted. One more piece, or 30
        // characters on their own, would pass 30, so the call returns an empty string.
        Assert.Equal(" " + new string('x', 29), bar.AddNewAnswer(new string('x', 29)));
        Assert.Equal("", bar.AddNewAnswer("y"));
        bar.ResetAnswer();
        Assert.Equal("", bar.AddNewAnswer(new string('x', 30)));
        bar.ResetAnswer();

        // A non-negative result names the matched clue, as 0, 6 and 3 do here. -2 comes back for
        // pieces in the wrong order and for a clue that was already answered. The double space in
        // the last guess still matches.
        Assert.Equal(-2, play.CheckNewInput("کت اب "));
        Assert.Equal(0, play.CheckNewInput("اب کت "));
        Assert.Equal(-2, play.CheckNewInput("اب کت "));
        Assert.Equal(6, play.CheckNewInput("مان اس "));
        Assert.Equal(3, play.CheckNewInput("رسه  مد "));
        Leave();

        OpenTable("English");
        bar.AddNewAnswer("wa");
        Assert.Equal(" wa ter", bar.AddNewAnswer("ter"));
        Assert.Equal(-2, play.CheckNewInput(" ple ap"));
        Assert.Equal(0, play.CheckNewInput(" ap ple"));
        Assert.Equal(1, play.CheckNewInput(" wa ter"));
    }

    /// <summary>
    /// Opens the hint menu, picks a clue and a level, and returns the hint text with NUL characters
    /// written as \0 so they can be compared.
    /// </summary>
    string Hint(string clue, string level)
    {
        Click("Hint");
        Wait(1);
        Click(clue);
        Wait(1);
        Click(level);
        Wait(1);
        return game._gamePlay.GetComponentsInChildren<Text>(true).First(t => t.name == "Hint Text").text.Replace("\0", "\\0");
    }

    [Fact]
    public void HintLevelsRestoredFromTheSaveShowTheirExactTextsFree()
    {
        StartWithEnglishOpen();
        // The hint levels are put into the save before the tables open. Index 2 shows up as "Clue
        // 3" and index 1 as "Clue 2". The final coin check proves none of these hints was charged
        // for.
        GameManager.saveData.GetTableSave(1).hintStatus[2] = 3;
        GameManager.saveData.GetTableSave(4).hintStatus[1] = 3;
        OpenTable("آغاز");
        Assert.Equal("- - - - - خ\\0", Hint("Clue 3", "First Letter"));
        Assert.Equal("- - - - و خ\\0", Hint("Clue 3", "Two Letters"));
        Assert.Equal("د ی ش ر و خ ", Hint("Clue 3", "Whole Word"));
        Leave();
        OpenTable("English");
        Assert.Equal("w - - - - ", Hint("Clue 2", "First Letter"));
        Assert.Equal("w a - - - ", Hint("Clue 2", "Two Letters"));
        Assert.Equal(" w a t e r", Hint("Clue 2", "Whole Word"));
        Assert.Equal(600, MainData.GetCoinCount);
    }

    [Fact]
    public void DiscountsReplaceEarlierOnesAndTakeTheirPercentOffEachPack()
    {
        StartGame();
        // The second call replaces the first, so Coin_4 loses its 30% and shows no discount.
        game.purchase.ApplyMultiOffSell(new[] { "Coin_4" }, new[] { 30 });
        game.purchase.ApplyMultiOffSell(new[] { "Coin_1", "Coin_9", "Coin_6" }, new[] { 15, 40, 50 });
        Click("Shop");
        Wait(1);
        string toman = "تومان".faConvert();
        // The prices on screen already have the discount taken off. Coin_9's 40% appears nowhere
        // on the shop screen.
        Assert.Contains("] Discount Coin_1: 15%\ntext: 15%\ntext: " + toman + "850\n", Screen());
        Assert.Contains("] Discount Coin_6: 50%\ntext: 50%\ntext: " + toman + "25000\n", lastScreen);
        Assert.DoesNotContain("Discount Coin_4", lastScreen);
        Assert.DoesNotContain("40%", lastScreen);
    }

    [Fact]
    public void MinHeapPopsInOrderRemovesMembersAndGrows()
    {
        // The heap starts with room for one value and grows as values are pushed. Removing 3 takes
        // out only one of the two 3s, so eight pushes minus two removals leaves 6.
        MinHeap heap = new MinHeap(1);
        foreach (int value in new[] { 1, 10, 2, 11, 12, 3, 4, 3 })
            heap.Push(value);
        Assert.True(heap.Remove(11));
        Assert.False(heap.Remove(5));
        Assert.True(heap.Remove(3));
        Assert.Equal(6, heap.Count);
        List<int> popped = new List<int>();
        while (heap.Count > 0)
            popped.Add(heap.Pop());
        Assert.Equal(new[] { 1, 2, 3, 4, 10, 12 }, popped);
        Assert.Throws<InvalidOperationException>(() => heap.Pop());
    }

    [Fact]
    public void DataStoreKeepsTheSaveAndTablePlayStates()
    {
        PackData[] packs = DataStore.LoadPackAsset();
        // The save is built with app id 42. One table's question, button and hint entries are
        // changed, along with the English category's state and solved count.
        SaveGame save = new SaveGame(packs, 42);
        TableSaveData table = save.GetTableSave(3);
        table.questionState[2] = table.buttonState[19] = true;
        table.hintStatus[6] = 2;
        save.ChangeCategoryState(20, "English");
        save.IncreaseTableCount("English");
        save.lastLockPack = 3;
        DataStore.SaveData(save, "Slot");
        Assert.True(DataStore.IsDataExist("Slot"));
        SaveGame back = DataStore.LoadData<SaveGame>("Slot");
        Assert.Equal(new[] { 3, 42 }, new[] { back.lastLockPack, back.appId });
        table = back.tableSave[3];
        Assert.True(table.questionState[2] && table.buttonState[19]);
        Assert.Equal(2, table.hintStatus[6]);
        Assert.Equal(new[] { 10, 0, 20, 0 }, packs.Select(p => (int)back.GetPackState(p.name)));
        Assert.Equal(1, back.GetPackState()["English"].solvedTableCount);
        // Once the file is deleted, loading returns null rather than throwing.
        DataStore.DeleteFile("Slot");
        Assert.False(DataStore.IsDataExist("Slot"));
        Assert.Null(DataStore.LoadData<SaveGame>("Slot"));

        DateTime date = new DateTime(2024, 5, 6, 7, 8, 9);
        bool[] state = { true, false, true, false, false, false, true };
        // Play states are stored per table id. Table 6 was never written, so its state reads back
        // as null.
        DataStore.SetTablePlayState(new PlayState(4, state, date), 42);
        DataStore.SetTablePlayState(new PlayState(5, new bool[7], date), 42);
        PlayState read = DataStore.GetTablePlayState(4);
        Assert.Equal(state, read.state);
        Assert.Equal(date, read.date);
        Assert.Null(DataStore.GetTablePlayState(6).state);
    }

    /// <summary>
    /// Backtracking search that tries to spell the rest of an answer from options not used yet. An
    /// option is taken only if the rest starts with it; it is marked used and the search recurses.
    /// If that fails, the assignment (used[i] = false) both evaluates to false and frees the
    /// option. For example, "water" with options "w", "wa" and "ter" fails through "w" and then
    /// succeeds with "wa" and "ter".
    /// </summary>
    static bool Spell(string rest, string[] options, bool[] used)
    {
        return rest.Length == 0 || Enumerable.Range(0, options.Length).Any(i => !used[i]
            && rest.StartsWith(options[i], StringComparison.Ordinal)
            && (used[i] = true) && (Spell(rest.Substring(options[i].Length), options, used) || (used[i] = false)));
    }

    [Fact]
    public void ShippedPacksHaveTableGroupsAndTablesSevenSpellableCluesAndTwentyOptions()
    {
        PackData[] packs = DataStore.LoadPackAsset();
        Dictionary<string, int[]> groups = DataStore.LoadMetaGroupFromDic(Resources.Load<TextAsset>("MetaGroup").bytes);
        Dictionary<int, TableAssetData> tables = DataStore.LoadTableFromDic(Resources.Load<TextAsset>("tables").bytes, null);
        // Star costs must already be in ascending order as shipped.
        Assert.Equal(packs.Select(p => p.StarCost).OrderBy(c => c), packs.Select(p => p.StarCost));
        TableAsset asset = ScriptableObject.CreateInstance<TableAsset>();
        asset.Initilize(tables);
        // A copy made with Instantiate keeps the option buttons that were set up through
        // Initilize.
        Assert.Equal(tables[4].optionButton, UnityEngine.Object.Instantiate(asset).tableData[4].optionButton);
        foreach (PackData pack in packs)
        {
            Assert.True(groups.ContainsKey(pack.name), pack.name);
            Assert.InRange(groups[pack.name].Length, 1, 25);
            foreach (int id in groups[pack.name])
            {
                TableAssetData table = tables[id];
                Assert.Equal(7, table.questionData.Length);
                Assert.Equal(20, table.optionButton.Length);
                Assert.DoesNotContain(table.optionButton, o => string.IsNullOrEmpty(o));
                foreach (QuestionData question in table.questionData)
                    Assert.True(Spell(question.Answer.Replace("آ", "ا").Replace(" ", ""), table.optionButton, new bool[20]), question.Answer);
            }
        }
    }
}
