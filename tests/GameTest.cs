using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game through the start's scene and commands, on a save file of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    protected GameScene scene;

    protected GameTest()
    {
        PlayerPrefs.Path = prefs;
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }

    /// <summary>
    /// Starts the program again on the save file and returns its first screen.
    /// </summary>
    protected string Start(bool useLeaderBoard = true)
    {
        scene = new GameScene(useLeaderBoard);
        return scene.Do("");
    }

    /// <summary>
    /// Saves a board for the mode, row 0 first: a letter for each colour, a digit for a stone of that
    /// value, '.' or nothing for an empty cell.
    /// </summary>
    protected static void SetBoard(GameManager mode, params string[] rows)
    {
        for (int i = 0; i < mode.size; i++)
        {
            for (int j = 0; j < mode.size; j++)
            {
                char cell = i < rows.Length && j < rows[i].Length ? rows[i][j] : '.';
                mode.map[i][j] = cell == '.' ? BoxColor.Space : char.IsDigit(cell) ? BoxColor.Stone : (BoxColor)"BGPRY".IndexOf(cell);
            }
        }
        mode.SetMap();
        if (mode is SurvivalGameManager survival)
        {
            survival.ListStone = Enumerable.Range(0, mode.size).Select(j => rows.Where(row => j < row.Length && char.IsDigit(row[j])).Select(row => row[j] - '0').ToList()).ToList();
            survival.SetListStone();
        }
    }

    /// <summary>
    /// A whole board in the notation of SetBoard, row 0 first.
    /// </summary>
    protected static List<string> Board(int size, params string[] rows)
    {
        return Enumerable.Range(0, size).Select(i => (i < rows.Length ? rows[i] : "").PadRight(size, '.')).ToList();
    }

    /// <summary>
    /// The board on the screen, row 0 first.
    /// </summary>
    protected static List<string> Rows(string screen)
    {
        string board = screen.Substring(screen.IndexOf("Board:\n") + 7);
        return board.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(row => row.Replace(" ", "")).Reverse().ToList();
    }

    /// <summary>
    /// The mode's saved board, read back from the save file.
    /// </summary>
    protected static List<string> Saved(GameManager mode)
    {
        return mode.GetMap().Select(row => string.Concat(row.Select(cell => cell == BoxColor.Space ? '.' : "BGPRY"[(int)cell]))).ToList();
    }

    protected static int Number(string screen, string name)
    {
        return int.Parse(Regex.Match(screen, name + @"=(-?\d+)").Groups[1].Value);
    }

    /// <summary>
    /// The clips of the sounds playing now.
    /// </summary>
    protected static List<string> Sounds()
    {
        Transform pool = SoundPool.soundPool.transform;
        return Enumerable.Range(0, pool.childCount).Select(pool.GetChild).Where(sound => sound.gameObject.activeSelf).Select(sound => sound.GetComponent<AudioSource>().clip.name).ToList();
    }

    protected static void Run(float seconds)
    {
        for (int i = 0; i < seconds / PlayerLoop.frameTime; i++)
        {
            PlayerLoop.Step();
        }
    }

    protected static void SetLevel(int level)
    {
        CasualGameManager.instance.level = level;
        CasualGameManager.instance.SetLevel();
    }

    protected static void SetCoins(int coins)
    {
        GameManager.coin = coins;
        GameManager.SetCoin();
    }
}
