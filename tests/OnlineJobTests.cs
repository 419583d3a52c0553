/*
 * Runs the online features against a test server started by StartServer. The first test's message
 * carries a 100-coin gift and a discount code giving Coin_4 30% off and Coin_5 20% off. The gift
 * is taken once, and the discount marks and opens the shop. The second test signs up for the
 * leaderboard and then switches between its boards. Coins are traced from 600.
 */
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

public class OnlineJobTests : SceneTest
{
    const string Message = "{\"present\":{\"coinCount\":100,\"description\":\"هدیه سرور\",\"imageURL\":"
        + "\"http://www.puzzlehost.example/image/gift.png\",\"presentId\":9001},"
        + "\"off\":{\"code\":\"Coin_4:30,Coin_5:20\",\"message\":\"تخفیف ویژه\"}}";

    [Fact]
    public void ServerGiftIsTakenOnceAndDiscountMarksAndOpensTheShop()
    {
        StartServer(Message);
        StartGame();
        // The gift and the discount each show as a Billboard entry. The test waits until both are
        // on screen, and after a second every notification panel must be at full scale.
        WaitUntil(() => Regex.Matches(Screen(), @"\] Billboard:").Count == 2);
        Assert.True(OnScreen("هدیه سرور"));
        Assert.True(OnScreen("تخفیف ویژه"));
        Wait(1);
        Assert.All(game.GetComponentsInChildren<NotificationPanel>(), p => Assert.Equal(Vector3.one, p.transform.localScale));
        // Taking the gift adds its 100 coins: 600 + 100 = 700. The gift's billboard then goes
        // away.
        Click("Billboard");
        Wait(1);
        Assert.Equal(700, MainData.GetCoinCount);
        Assert.Contains("text: 700", Screen());
        Assert.False(OnScreen("هدیه سرور"));

        // The remaining discount billboard opens the purchase menu. Only Coin_4 and Coin_5 show a
        // discount, each with its percentage and a toman price.
        Click("Billboard");
        Wait(2);
        Assert.Equal(Menus.Purchase, GameManager.currentMenu);
        string toman = "تومان".faConvert();
        Assert.Contains("] Discount Coin_4: 30%", Screen());
        Assert.Contains("text: " + toman + "6300", lastScreen);
        Assert.Contains("] Discount Coin_5: 20%", lastScreen);
        Assert.Contains("text: " + toman + "16000", lastScreen);
        Assert.DoesNotContain("Discount Coin_6", lastScreen);

        Click("Back");
        Wait(2);
        // After Back and focus, the discount billboard shows its off-coin4 image without the
        // loading image. The gift must not come back, and coins stay at 700.
        Command("focus");
        WaitUntil(() => Screen().Contains("image: off-coin4"));
        Assert.DoesNotContain("image: loading", lastScreen);
        Assert.False(OnScreen("هدیه سرور"));
        Assert.Equal(700, MainData.GetCoinCount);
    }

    [Fact]
    public void LeaderboardSignsUpThenShowsTheBoardsWithThePlayerMarked()
    {
        StartServer();
        StartGame();
        Click("Leaderboard");
        Wait(1);
        Assert.True(OnScreen("نام خود را وارد کنید"));
        // OK with an empty name must be refused. The test waits 300 ms of real time and a Wait(1),
        // then checks that the please-enter message shows, OK is still there and the user id is
        // still -100.
        Click("OK");
        Thread.Sleep(300);
        Wait(1);
        Assert.True(OnScreen("لطفا نام خود را وارد کنید"));
        Assert.Contains("] OK:", lastScreen);
        Assert.Equal(-100, MainData.GetUserId());

        // A typed name signs up: the user id becomes 1, the name is kept, and the board marks the
        // player's row.
        Command("type Sara");
        Click("OK");
        WaitUntil(() => GameManager.currentMenu == Menus.Leaderborad);
        Wait(1);
        Assert.Equal(1, MainData.GetUserId());
        Assert.Equal("Sara", MainData.GetProfileName());
        Assert.Contains("image: you", Screen());
        Assert.Contains("text: Sara .1", lastScreen);
        // The tab button missing from the screen is the board being shown. The weekly board comes
        // first, Tab Main switches to the main board, and Tab Month switches to the monthly one.
        Assert.Contains("] Tab Main:", lastScreen);
        Assert.DoesNotContain("] Tab Weakly:", lastScreen);

        Click("Tab Main");
        Wait(0.5f);
        Assert.Contains("] Tab Weakly:", Screen());
        Assert.DoesNotContain("] Tab Main:", lastScreen);
        Assert.Contains("image: you", lastScreen);
        Click("Tab Month");
        Wait(0.5f);
        Assert.Contains("] Tab Main:", Screen());
        Assert.DoesNotContain("] Tab Month:", lastScreen);

        Click("Back");
        Wait(2);
        Assert.Equal(Menus.Main, GameManager.currentMenu);
        Assert.DoesNotContain("Tab ", Screen());
        Assert.True(OnScreen("آغاز"));
    }
}
