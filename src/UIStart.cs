/*
 * Start-screen controller. It hides the leaderboard button when ControlGame's TestGameServices
 * turns leaderboards off, and it measures the time since the last saved reward claim. It opens
 * leaderboards directly when GameManager.isLogin is nonzero; otherwise it logs in first and saves
 * the login only on success. It also holds rewardVT and isUseCoin, which AddCoin and the UI
 * scripts read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIStart : MonoBehaviour
{
    public static UIStart instance;
    TimeSpan countDown;
    public Button leaderBoard;
    public int rewardVT;
    public bool isUseCoin;
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
        // Awake reads ControlGame.instance, so ControlGame must have set its instance before this
        // runs.
        if (!ControlGame.instance.leaderBoard.GetComponent<TestGameServices>().isUseLeaderBoard)
        {
            leaderBoard.gameObject.SetActive(false);
        }
        // Subtracting the saved claim time from Now gives the elapsed time. It depends on GetTime
        // finding a saved time.
        countDown = DateTime.Now - GameManager.GetTime();
    }

    public void ShowLeaderBoard()
    {
        if (GameManager.isLogin != 0)
        {
            GameServices.Instance.ShowLeaderboadsUI();
        }
        else
        {
            GameServices.Instance.LogIn(LoginResult);
        }       
    }
    /// <summary>
    /// On failure nothing is saved and isLogin stays 0, so the next press tries to log in again.
    /// </summary>
    void LoginResult(bool success)
    {
        if (success)
        {
            GameServices.Instance.ShowLeaderboadsUI();
            GameManager.Login();
        }
    }
}
