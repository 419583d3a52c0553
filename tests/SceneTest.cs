using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests that play the main scene: each test gets its own data folder and a fresh scene
/// started by the player, as the start does it.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string dataPath;
    protected GameManager game;
    protected string lastScreen = "";
    GameServer server;
    readonly int idleBusyThreads;

    protected SceneTest()
    {
        idleBusyThreads = BusyThreads();
        dataPath = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("http_proxy", null);
    }

    /// <summary>
    /// Builds the scene in this test's data folder and starts the player; the first tutorial is
    /// closed and the start's touch delay passed unless keepTutorial is set.
    /// </summary>
    protected void StartGame(bool keepTutorial = false)
    {
        Player.NewScene(dataPath);
        game = MainScene.Build();
        Player.Begin();
        Wait(3);
        if (!keepTutorial)
        {
            CloseTutorial();
            Wait(2);
        }
    }

    protected void CloseTutorial()
    {
        while (Screen().Contains("] Next:"))
        {
            Click("Next");
        }
    }

    /// <summary>
    /// Opens a pack's table from the main menu and returns the screen before any tutorial is closed.
    /// </summary>
    protected string Open(string pack, int table)
    {
        ClickLabel(pack);
        Wait(1);
        Click("Table " + table);
        Wait(1);
        string first = Screen();
        CloseTutorial();
        Wait(1);
        return first;
    }

    /// <summary>
    /// A second start in the same data folder: what was saved stays.
    /// </summary>
    protected void Restart(bool keepTutorial = false)
    {
        WaitForPoolWork();
        Player.Command("quit");
        StartGame(keepTutorial);
    }

    /// <summary>
    /// Starts the server stand-in on a free loopback port and points http_proxy at it.
    /// </summary>
    protected void StartServer(string message = null)
    {
        string messageFile = Path.Combine(dataPath, "message.json");
        Directory.CreateDirectory(dataPath);
        if (message != null)
        {
            File.WriteAllText(messageFile, message);
        }
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new GameServer(port, messageFile);
        server.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    protected string Screen()
    {
        lastScreen = Player.Command("screen");
        return lastScreen;
    }

    protected string Command(string line)
    {
        return Player.Command(line);
    }

    protected void Wait(float seconds)
    {
        Player.Command("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Clicks a button by name and checks that the touch landed.
    /// </summary>
    protected void Click(string name)
    {
        string answer = Player.Command("click " + name);
        Assert.StartsWith("clicked", answer.Trim());
    }

    /// <summary>
    /// Clicks the button whose label is the given text as the game draws it (Persian through Fa).
    /// </summary>
    protected void ClickLabel(string label)
    {
        string drawn = label.faConvert();
        Match match = Regex.Match(Screen(), @"^\[(\d+)\] [^\n]*: " + Regex.Escape(drawn) + @"\r?$", RegexOptions.Multiline);
        Assert.True(match.Success, "no button labelled " + label + " in:\n" + lastScreen);
        Click(match.Groups[1].Value);
    }

    /// <summary>
    /// Runs frames while real time passes, for answers that come over the network.
    /// </summary>
    protected void WaitUntil(Func<bool> condition, int seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition() && DateTime.Now < end)
        {
            Thread.Sleep(50);
            Wait(0.1f);
        }
        Assert.True(condition(), "condition not met in time; screen:\n" + Screen());
    }

    /// <summary>
    /// Waits in real time, bounded, until the pool threads that the game's saves, loads and network
    /// answers run on are back to those busy when the test began.
    /// </summary>
    protected void WaitForPoolWork()
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        do
        {
            Thread.Sleep(50);
        }
        while (BusyThreads() > idleBusyThreads && DateTime.Now < end);
    }

    static int BusyThreads()
    {
        ThreadPool.GetMaxThreads(out int workers, out int ports);
        ThreadPool.GetAvailableThreads(out int available, out ports);
        return workers - available;
    }

    protected bool OnScreen(string text)
    {
        return Screen().Contains(text.faConvert());
    }

    public void Dispose()
    {
        Player.Command("quit");
        // Saves run on pool threads; they finish before the next test points the data folder elsewhere.
        WaitForPoolWork();
        if (server != null)
        {
            server.Stop();
        }
        Environment.SetEnvironmentVariable("http_proxy", null);
        try
        {
            Directory.Delete(dataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
