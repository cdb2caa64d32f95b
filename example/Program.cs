// The host program: does Unity's part for the game on a console. It launches scene 0, reads one
// command a line, delivers it as the button's tap, runs the clock on and prints the screen.
using System;
using System.Linq;
using UnityEngine;

string[] options = { "--test", "--no-ads" };
if (args.Any(a => !options.Contains(a)))
{
    Console.WriteLine("usage: dotnet run --project example [-- [--test] [--no-ads]]");
    return 2;
}
Scene.testMode = args.Contains("--test");
GoogleMobileAdController.noAdLoaded = args.Contains("--no-ads");
// The prefs are kept in the working folder, so a second start is a later launch.
Console.Write(Scene.Launch("PlayerPrefs.txt").Show());
Console.WriteLine(Scene.Usage);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim() == "") continue;
    // As in Unity, an exception in a script is logged and the game goes on.
    try
    {
        if (!Scene.current.Tap(line))
        {
            Console.WriteLine(Scene.Usage);
            continue;
        }
        Scene.Run(3);
    }
    catch (Exception e)
    {
        Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }
    Console.Write(Scene.current.Show());
}
return 0;
