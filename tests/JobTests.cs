/*
 * Checks the first start of a new save: it holds 600 coins, and the two tutorial images cover the
 * menu until Next is clicked twice. After a restart the tutorial does not come back.
 */
using UnityEngine;
using Xunit;

public class JobTests : SceneTest
{
    [Fact]
    public void FirstStartMakesANewSaveAndShowsTheTutorial()
    {
        StartGame(keepTutorial: true);
        Assert.Equal(600, MainData.GetCoinCount);
        Assert.Contains("image: tutorial1-1", Screen());
        // While the tutorial covers the menu, a click on Leaderboard is expected to report that it
        // did not land.
        Assert.Contains("did not land", Command("click Leaderboard"));
        Click("Next");
        Assert.Contains("image: tutorial1-2", Screen());
        Click("Next");
        Wait(2);
        Assert.DoesNotContain("tutorial1", Screen());
        // Once the tutorial is gone, the menu shows the 600 coins and a 0/2 table count.
        Assert.Contains("text: 600", lastScreen);
        Assert.Contains("text: 0/2", lastScreen);
        Assert.Contains("text: 300", lastScreen);
        // A restart must read the finished tutorial from the save, so tutorial1 stays off.
        Restart();
        Assert.DoesNotContain("tutorial1", Screen());
    }
}
