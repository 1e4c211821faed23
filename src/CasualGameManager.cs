/*
 * Casual-mode save manager: a persistent singleton with a 10×10 board that adds a level number to
 * the base save data. Awake sets size and mapKey before FirstTimePlay, because the new map is
 * built from size and the map entry is keyed by mapKey. The level is stored under the fixed key
 * "Level", which is not prefixed with _key.
 */
using System.Collections.Generic;
using UnityEngine;

public class CasualGameManager : GameManager
{
    #region Singleton
    public static CasualGameManager instance;
    #endregion
    public int level;
    const string levelKey = "Level";
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        size = 10;
        mapKey = "CasualMap";
        FirstTimePlay("FirstCasual22222222222222");

    }

    /// <summary>
    /// Unlike the base, the first-play branch starts level at 1 and leaves the saved time and
    /// isLogin untouched. The reload branch reads the level but not the login flag.
    /// </summary>
    public override void FirstTimePlay(string key)
    {
        _key = key;
        if (!PlayerPrefs.HasKey(key))// Chơi lần đầu
        {
            PlayerPrefs.SetInt(key, 0);
            best = 0;
            score = 0;
            map = new List<List<BoxColor>>();           
            for (int i = 0; i < size; i++)
            {
                map.Add(new List<BoxColor>());
            }
            for (int i = 0; i < map.Count; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    map[i].Add(BoxColor.Space);
                }
            }
            // The coin total is shared by all modes, so a mode's first play reloads it rather than
            // zeroing it.
            coin = GetCoin();
            level = 1;
            SetLevel();
            SetMap();
            SetBest();
            SetCoin();
            SetScore();
        }
        else
        {
            level = GetLevel();
            best = GetBest();
            map = GetMap();
            coin = GetCoin();
            score = GetScore();
        }    
    }    

    public void SetLevel()
    {
        PlayerPrefs.SetInt(levelKey, level);
    }

    public int GetLevel()
    {
        return PlayerPrefs.GetInt(levelKey);
    }
}
