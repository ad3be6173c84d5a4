// The player: boots the game and reads typed commands from standard input, one a line, until its end.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        bool skillz = Array.IndexOf(args, "--skillz") >= 0;
        Game.Boot(Game.DefaultDataFolder(), skillz);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Game.Command(line))
            {
                break;
            }
        }
        EngineHost.Broadcast("OnApplicationPause", true); // the player leaves: Android pauses the app first
        PlayerPrefs.Save();
        return 0;
    }
}
