// Test helper: boots the game through host's scenes in a fresh data folder and records what it prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Player : IDisposable
{
    /// <summary>
    /// Every printed line, kept across boots until cleared, for Printed to search.
    /// </summary>
    public readonly List<string> printed = new List<string>();
    /// <summary>
    /// A new temp folder per player, so saved data does not carry between tests.
    /// </summary>
    public readonly string folder = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));

    public Player(bool skillz = false, bool boot = true)
    {
        // Set before booting so the boot's own output is recorded.
        EngineHost.output = line => printed.Add(line);
        if (boot)
        {
            Boot(skillz);
        }
    }

    // boots (again: a restart keeps the data folder) and waits for the title
    public void Boot(bool skillz = false)
    {
        Game.Boot(folder, skillz);
        // The tests allow 5 s of game time for reaching the title.
        Game.Wait(5);
    }

    // a new player whose saved data holds this many tokens
    public static Player WithTokens(int tokens)
    {
        Player player = new Player(boot: false);
        Directory.CreateDirectory(player.folder);
        // Only Tokens is seeded; other prefs start from their defaults.
        File.WriteAllText(Path.Combine(player.folder, "playerprefs.json"), "{\"ints\":{\"Tokens\":" + tokens + "}}");
        player.Boot();
        return player;
    }

    // the repo's studio server folder (host/server)
    public static string ServerFolder([CallerFilePath] string here = "")
    {
        // The caller's source path is filled in when compiling, so this works from any working
        // directory.
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "host", "server"));
    }

    // one run without input: the runner falls at an obstacle, the continue (if offered) is declined, the level end opens
    public void PlayToLevelEnd()
    {
        Do("click StartButton", "wait 2", "click TutorialButton");
        // Up to 90 s of game time for the run to reach the level end.
        for (int i = 0; i < 90 && GameControllerScript.instance.GetState() != EGameState.LevelEnd; i++)
        {
            Do("wait 1");
        }
        Do("wait 2", "click EndGameButton", "wait 3");
    }

    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Game.Command(command);
        }
    }

    public string Screen()
    {
        return Game.Show();
    }

    public bool Printed(string text)
    {
        // A substring match on any line.
        return printed.Exists(line => line.Contains(text));
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Prime31.PlayGameServices.Reset(); // the Play Games session (sign-in, cloud snapshots) ends with the player
        try
        {
            // Deleting can fail on a file still in use; the folder is then left in temp.
            Directory.Delete(folder, true);
        }
        catch (IOException)
        {
        }
    }
}
