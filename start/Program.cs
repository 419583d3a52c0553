using System;
using UnityEngine;

/// <summary>
/// The start: builds the main scene in the data folder given on the command line and plays it on
/// the console.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Player.NewScene(args.Length > 0 ? args[0] : "save");
        MainScene.Build();
        Player.Run(Console.In, Console.Out);
    }
}
