// Stand-in for the sign-in and leaderboard service: no account and no network. It signs in at once
// and writes to the console what the service would show.
using System;
using UnityEngine;

public class GameServices
{
    public static GameServices Instance { get; } = new GameServices();

    /// <summary>
    /// The callback may be null.
    /// </summary>
    public void LogIn(Action<bool> callback)
    {
        Console.WriteLine("Game services: signed in");
        callback?.Invoke(true);
    }

    public void ShowLeaderboadsUI()
    {
        Console.WriteLine("Game services: leaderboards shown");
    }
}

/// <summary>
/// Says whether the game offers the leaderboards.
/// </summary>
public class TestGameServices : MonoBehaviour
{
    public bool isUseLeaderBoard;
}
