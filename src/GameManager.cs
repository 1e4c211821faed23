/*
 * Base PlayerPrefs save layer for one game mode. Score, best and map are stored per mode under
 * keys prefixed with _key; the map key also appends mapKey. Coin, the login flag and the reward
 * time are static and shared under fixed keys. A subclass sets size and mapKey and then calls
 * FirstTimePlay, which must run before the per-mode getters and setters because it assigns _key.
 * The board is a list of rows serialized with JsonHelper: each row becomes its own JSON string,
 * and the list of strings is wrapped again.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Rows are indexed map[i][j], with size rows of size cells each.
    /// </summary>
    public List<List<BoxColor>> map;
    public int best;
    /// <summary>
    /// This is static, so every mode manager and the UI share one total. AddCoin and UICasual add
    /// to it and then call SetCoin to persist it.
    /// </summary>
    public static int coin;
    public int score;
    public static int isLogin;
    public static DateTime time;
    protected const string timeKey = "Time";
    protected const string bestKey = "Best";
    protected const string loginKey = "Login";
    protected string mapKey;
    protected const string coinKey = "Coin";
    protected const string scoreKey = "Score";
    /// <summary>
    /// The marker key passed to FirstTimePlay. Prefixing per-mode entries with it keeps Classic,
    /// Survival and Casual saves apart.
    /// </summary>
    public string _key;
    public int size;
    /// <summary>
    /// With no marker key, it writes defaults, including a size×size map of Space. The shared coin
    /// total is kept as saved. Otherwise everything is reloaded.
    /// </summary>
    public virtual void FirstTimePlay(string key)
    {
        _key = key;
        if (!PlayerPrefs.HasKey(key))// Chơi lần đầu
        {
            PlayerPrefs.SetInt(key, 0);
            isLogin = 0;
            best = 0;
            coin = GetCoin();
            score = 0;
            // A fixed past date gives GetTime a valid value to read before any reward is claimed.
            time = new DateTime(2019, 1, 1, 0, 0, 0);
            map = new List<List<BoxColor>>();
            for (int i = 0; i < size; i++)
            {
                map.Add(new List<BoxColor>());
            }
            // Every row is filled with size Space cells; for example, size 14 gives 196 cells.
            for (int i = 0; i < map.Count; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    map[i].Add(BoxColor.Space);
                }
            }
            SetTime();
            SetMap();
            SetBest();
            SetCoin();
            SetScore();
        }
        else
        {
            best = GetBest();
            map = GetMap();
            coin = GetCoin();
            score = GetScore();
            isLogin = CheckLogin();
        }
    }

    public static void Login()
    {
        isLogin = 1;
        PlayerPrefs.SetInt(loginKey, isLogin);
    }    

    public static int CheckLogin()
    {
        return PlayerPrefs.GetInt(loginKey);
    }
   
    /// <summary>
    /// The time is stored as six separate ints under timeKey plus a suffix, so sub-second precision
    /// is dropped. GetTime needs this to have run at least once: with no entries every read returns
    /// 0, and the DateTime constructor rejects a year, month or day of 0.
    /// </summary>
    public static void SetTime()
    {
        PlayerPrefs.SetInt(timeKey + "year", time.Year);
        PlayerPrefs.SetInt(timeKey + "month", time.Month);
        PlayerPrefs.SetInt(timeKey + "day", time.Day);
        PlayerPrefs.SetInt(timeKey + "hour", time.Hour);
        PlayerPrefs.SetInt(timeKey + "minute", time.Minute);
        PlayerPrefs.SetInt(timeKey + "second", time.Second);
    }
    public static DateTime GetTime()
    {
        int year = PlayerPrefs.GetInt(timeKey + "year");
        int month = PlayerPrefs.GetInt(timeKey + "month");
        int day = PlayerPrefs.GetInt(timeKey + "day");
        int hour = PlayerPrefs.GetInt(timeKey + "hour");
        int minute = PlayerPrefs.GetInt(timeKey + "minute");
        int second = PlayerPrefs.GetInt(timeKey + "second");
        return new DateTime(year,month,day,hour,minute,second);
    }
    public void SetScore()
    {
        PlayerPrefs.SetInt(_key + scoreKey, score);
    }

    public int GetScore()
    {
        return PlayerPrefs.GetInt(_key + scoreKey);
    }    
    public static void SetCoin()
    {
        PlayerPrefs.SetInt(coinKey, coin);
    }

    public static int GetCoin()
    {
        return PlayerPrefs.GetInt(coinKey);
    }    
    public void SetBest()
    {
        PlayerPrefs.SetInt(_key + bestKey, best);
    }

    public int GetBest()
    {
        return PlayerPrefs.GetInt(_key + bestKey);
    }

    /// <summary>
    /// Each row serializes to {"Items":[...]}, with the BoxColor values written as ints by
    /// JsonUtility. The row strings are then wrapped once more, giving JSON nested inside JSON.
    /// </summary>
    public void SetMap()
    {
        List<string> list = new List<string>();
        for (int i = 0; i < map.Count; i++)
        {
            list.Add(JsonHelper.ToJson(map[i]));
        }
        PlayerPrefs.SetString(_key + mapKey, JsonHelper.ToJson(list));
    }

    /// <summary>
    /// This reverses SetMap: it unwraps the list of row strings, then parses each row back into a
    /// List of BoxColor.
    /// </summary>
    public List<List<BoxColor>> GetMap()
    {
        List<List<BoxColor>> _map = new List<List<BoxColor>>();
        List<string> stringlist = JsonHelper.FromJson<string>(PlayerPrefs.GetString(_key + mapKey));
        for (int i = 0; i < stringlist.Count; i++)
        {
            _map.Add(JsonHelper.FromJson<BoxColor>(stringlist[i]));
        }
        return _map;
    }
}
