/*
 * Plays tables through SceneTest's helpers: opening a pack's table list, entering answers with the
 * piece keys, finishing tables for coins and stars, buying hint levels and resetting a table. Each
 * table's data comes from the tables TextAsset. Solve finds each answer's two pieces itself, while
 * Press clicks pieces by index into the table's option buttons. Coin counts are traced from 600.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayJobTests : SceneTest
{
    static GamepalyData.TableAssetData Table(int id)
    {
        return DataStore.LoadTableFromDic((Resources.Load("tables") as TextAsset).bytes, null)[id];
    }

    void Press(int table, params int[] pieces)
    {
        foreach (int i in pieces)
        {
            ClickLabel(Table(table).optionButton[i]);
        }
    }

    /// <summary>
    /// Spells the answers from..to-1 of a table with the two pieces that make each, letting each label land.
    /// </summary>
    void Solve(int table, int from = 0, int to = 7)
    {
        string[] options = Table(table).optionButton;
        for (int q = from; q < to; q++)
        {
            string answer = Table(table).questionData[q].Answer.Replace("آ", "ا");
            // Needs every answer to split into exactly two option pieces: First throws otherwise.
            // For example, کتاب splits as کت, a prefix option whose remainder اب is also an
            // option. آ is replaced by ا before the split.
            string first = options.First(o => answer.StartsWith(o) && options.Contains(answer.Substring(o.Length)));
            ClickLabel(first);
            ClickLabel(answer.Substring(first.Length));
            // Waits 2 after each answer so it lands before the next one is entered.
            Wait(2);
        }
    }

    /// <summary>
    /// True when the keyboard piece is shown and can be pressed.
    /// </summary>
    bool Key(string piece)
    {
        // With Multiline, $ makes the piece end its line, so a button whose text only starts with
        // the piece does not count.
        return Regex.IsMatch(Screen(), @"Game Button\(Clone\): " + Regex.Escape(piece.faConvert()) + "$", RegexOptions.Multiline);
    }

    static string Row(string clue, string answer)
    {
        // A solved or blank clue row on screen is its clue line followed by its answer line, both
        // after faConvert.
        return "text: " + clue.faConvert() + "\ntext: " + answer.faConvert() + "\n";
    }

    /// <summary>
    /// Buys or shows a hint level of a clue from the gameplay screen and returns the screen after it.
    /// </summary>
    string Hint(int clue, string level)
    {
        Click("Hint");
        Wait(1);
        Click("Clue " + clue);
        Wait(1);
        Click(level);
        Wait(1);
        return Screen();
    }

    [Fact]
    public void OpenAPackListsItsTablesPlainStartedOrComplete()
    {
        StartGame();
        // English starts open and دانش starts locked. Clicking the locked pack brings up a prompt
        // instead of its table list, and No closes it.
        Assert.DoesNotContain("Category Button(Clone): <color=red>English", Screen());
        Click(Regex.Match(lastScreen, @"\[(\d+)\] Category Button\(Clone\): <color=red>" + "دانش".faConvert()).Groups[1].Value);
        Wait(1);
        Assert.DoesNotContain("] Table 1:", Screen());
        Click("No");
        ClickLabel("آغاز");
        Wait(1);
        Assert.True(OnScreen("مجموعه جدول آغاز"));
        Assert.Contains("] Table 2:", lastScreen);
        Assert.DoesNotContain("] Table 3:", lastScreen);
        Assert.DoesNotContain("image: edit", lastScreen);
        Assert.DoesNotContain("image: complete", lastScreen);
        Click("Back");
        Wait(1);
        // All seven questions solved on table 1 mark it complete. One solved question on table 2
        // marks it as started with the edit image.
        GameManager.saveData.GetTableSave(1).questionState = Enumerable.Repeat(true, 7).ToArray();
        GameManager.saveData.GetTableSave(2).questionState[3] = true;
        ClickLabel("آغاز");
        Wait(1);
        Assert.Contains("Table 1: 1\ntext: 1\nimage: complete\n", Screen());
        Assert.Contains("Table 2: 2\ntext: 2\nimage: edit\n", lastScreen);
    }

    [Fact]
    public void PlayATableSolvesCluesAndKeepsThem()
    {
        StartGame();
        Assert.Contains("image: tutorial2-1", Open("آغاز", 1));
        // Pieces 2 and 0 both show in the entry and leave the keyboard. Clear puts them back.
        Press(1, 2, 0);
        Assert.Contains("text: گل کت", Screen());
        Assert.False(Key("کت") || Key("گل"));
        Click("Clear");
        Assert.DoesNotContain("کت", Screen());
        Assert.True(Key("کت") && Key("گل"));
        Press(1, 0, 5, 11, 13, 14, 15, 3, 4, 6, 8);
        Assert.DoesNotContain("text: ران", Screen());
        Assert.True(Key("ران"));
        Click("Clear");
        // Pieces 2 and 12 make کتاب. The entry shows it at once, but the clue row only fills after
        // Wait(2).
        Press(1, 2, 12);
        Assert.Contains("text: " + "کتاب".faConvert(), Screen());
        Assert.DoesNotContain(Row("برای خواندن", "کتاب"), lastScreen);
        Wait(2);
        Assert.Contains(Row("برای خواندن", "کتاب"), Screen());
        Assert.False(Key("کت") || Key("اب"));
        // The save must record the question as solved and both pieces as used. The hint list then
        // drops Clue 1, and a restart keeps all of this without the tutorial.
        GamepalyData.TableSaveData save = GameManager.saveData.tableSave[1];
        Assert.True(save.questionState[0] && save.buttonState[2] && save.buttonState[12]);
        Click("Hint");
        Wait(1);
        Assert.DoesNotContain("] Clue 1:", Screen());
        Assert.Contains("] Clue 2:", lastScreen);
        Restart();
        Assert.DoesNotContain("tutorial2", Open("آغاز", 1));
        Assert.Contains(Row("برای خواندن", "کتاب"), Screen());
        Assert.False(Key("کت") || Key("اب"));
        Assert.True(Key("گل"));
    }

    [Fact]
    public void FinishingTablesGivesCoinsAndStarsAndCompletesThePack()
    {
        StartGame();
        Open("آغاز", 1);
        Solve(1);
        // The first solve of table 1 pays 20 coins and one star, shown with a smile. After 4.5
        // seconds the table list shows table 1 complete.
        Assert.Equal(620, MainData.GetCoinCount);
        Assert.Equal(1, MainData.GetStarCount);
        Assert.Contains("image: smile\nimage: coins\ntext: +20\n", Screen());
        Wait(4.5f);
        Assert.Contains("Table 1: 1\ntext: 1\nimage: complete\n", Screen());
        Assert.DoesNotContain("image: smile", lastScreen);
        Click("Table 2");
        Wait(1);
        Solve(2);
        Wait(4.5f);
        // Finishing table 2 shows the pack 2/2 open, then complete. English opens, the pack state
        // becomes 20 and coins reach 600 + 20 + 20 = 640.
        Assert.Contains("text: 2/2\nimage: open\n", Screen());
        Wait(3);
        Assert.Contains("text: 2/2\nimage: complete\n", Screen());
        Assert.Contains("] Category Button(Clone): English\n", lastScreen);
        Assert.DoesNotContain("image: smile", lastScreen);
        Assert.Equal(20, GameManager.saveData.GetPackState("آغاز"));
        Assert.Equal(640, MainData.GetCoinCount);
        Open("آغاز", 1);
        // A completed table reopens with the smile but with no coins and no Hint button. A reset
        // and replay pays nothing, so coins stay at 640.
        Assert.Contains("image: smile", Screen());
        Assert.DoesNotContain("image: coins", lastScreen);
        Assert.DoesNotContain("] Hint:", lastScreen);
        Click("Reset");
        Wait(1);
        Click("Yes");
        Wait(1);
        Solve(1);
        Assert.Contains("image: smile", Screen());
        Assert.DoesNotContain("image: coins", lastScreen);
        Wait(4.5f);
        Assert.Contains("] Table 1:", Screen());
        Assert.Equal(640, MainData.GetCoinCount);
        Assert.Equal(2, MainData.GetStarCount);
        Click("Back");
        Wait(2);
        Open("English", 1);
        // Table 4 is English's first table. Solving it pays 40 (640 + 40 = 680), and the next
        // tutorial follows.
        Solve(4);
        Assert.Equal(680, MainData.GetCoinCount);
        Wait(5.5f);
        Assert.Contains("image: tutorial3-1", Screen());
    }

    [Fact]
    public void HintsCostTheirLevelsAndAskForCoinsWhenShort()
    {
        StartGame();
        MainData.AddStar(1);
        Restart();
        Open("آغاز", 1);
        Click("Hint");
        Wait(1);
        Assert.Contains("] Clue 7:", Screen());
        Click("Clue 2");
        Wait(1);
        // The three hint levels cost 20, 40 and 80. First Letter takes 600 - 20 = 580.
        Assert.Contains("text: 20\n", Screen());
        Assert.Contains("text: 40\n", lastScreen);
        Assert.Contains("text: 80\n", lastScreen);
        Click("First Letter");
        Wait(1);
        Assert.Contains("text: - - - د", Screen());
        Assert.Equal(580, MainData.GetCoinCount);
        // Two Letters (40) and Whole Word (80) bring coins to 580 - 120 = 460. Asking again for
        // First Letter shows it for free, and hintStatus keeps 3, the highest level bought.
        Assert.Contains("text: - - ر د", Hint(2, "Two Letters"));
        Assert.Contains("text: ا ی ر د", Hint(2, "Whole Word"));
        Assert.Contains("text: - - - د", Hint(2, "First Letter"));
        Assert.Equal(460, MainData.GetCoinCount);
        Assert.Equal(3, GameManager.saveData.tableSave[1].hintStatus[1]);
        Click("Back");
        Wait(1);
        Click("Back");
        Wait(2);
        Open("English", 1);
        // Buying Whole Word first costs 80 (460 - 80 = 380), and the lower levels that follow are
        // then free.
        Assert.Contains("text:  a p p l e", Hint(1, "Whole Word"));
        string first = Hint(1, "First Letter");
        string two = Hint(1, "Two Letters");
        Assert.Equal(380, MainData.GetCoinCount);
        // 380 - 350 leaves 30, below the 40 for Two Letters. Yes on the prompt opens the shop,
        // nothing is charged, and hintStatus stays 0.
        MainData.RemoveCoin(350);
        Hint(2, "Two Letters");
        Assert.True(OnScreen("شما سکه کافی برای استفاده از راهنما را ندارید"));
        Click("Yes");
        Wait(1);
        Assert.Contains("] Buy Coin_1:", Screen());
        Assert.Equal(30, MainData.GetCoinCount);
        Assert.Equal(0, GameManager.saveData.tableSave[4].hintStatus[1]);
        Assert.Contains("text: a - - - -", first);
        Assert.Contains("text: a p - - -", two);
    }

    [Fact]
    public void ResetATableThroughItsPopup()
    {
        StartGame();
        Open("آغاز", 1);
        // Solves only the first answer. No on the reset prompt keeps it, while Yes blanks the row,
        // returns its pieces and lists Clue 1 again.
        Solve(1, 0, 1);
        Click("Reset");
        Wait(1);
        Assert.True(OnScreen("آیا می خواهید جدول به حالت حل نشده برگردد؟"));
        Click("No");
        Wait(1);
        Assert.Contains(Row("برای خواندن", "کتاب"), Screen());
        Assert.False(Key("کت"));
        Click("Reset");
        Wait(1);
        Click("Yes");
        Wait(1);
        Assert.Contains(Row("برای خواندن", "  4حرف"), Screen());
        Assert.True(Key("کت") && Key("اب"));
        Click("Hint");
        Wait(1);
        Assert.Contains("] Clue 1:", Screen());
        Click("Back");
        Wait(1);
        // Table 1 is solved, reset and solved again. Only the first full solve pays: one star and
        // 600 + 20 = 620 coins.
        Solve(1);
        Click("Reset");
        Wait(1);
        Click("Yes");
        Wait(1);
        Solve(1);
        Assert.Equal(1, MainData.GetStarCount);
        Assert.Equal(620, MainData.GetCoinCount);
    }
}
