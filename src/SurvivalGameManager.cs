/*
 * Survival-mode save manager: a persistent singleton with a 14×14 board. It also saves ListStone,
 * a list of int lists stored in the same two-level JSON form as the map. ListStone uses a fixed
 * key not prefixed with _key, while score, best and map are prefixed by the mode's marker key.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurvivalGameManager : GameManager
{
    #region Singleton
    public static SurvivalGameManager instance;
    #endregion

    public List<List<int>> ListStone;

    const string listStoneKey = "List Stone";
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
        // These are set before FirstTimePlay, which builds the new map from size and reads or
        // writes it under mapKey.
        size = 14;
        mapKey = "SurvivalMap";
        FirstTimePlay("FirstSurvival222222222222222");
    }

    /// <summary>
    /// Unlike the base, the first-play branch starts an empty ListStone and does not reset the
    /// saved time or isLogin. The shared coin total is kept as saved.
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
            ListStone = new List<List<int>>();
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
            coin = GetCoin();
            // Saving the empty ListStone writes a wrapper with empty Items, so a later
            // GetListStone on reload returns an empty list.
            SetListStone();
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
            ListStone = GetListStone();
        }
    }
    /// <summary>
    /// Each inner list becomes its own {"Items":[...]} string, and the strings are wrapped again,
    /// as in SetMap.
    /// </summary>
    public void SetListStone()
    {
        List<string> list = new List<string>();
        for (int i = 0; i < ListStone.Count; i++)
        {
            list.Add(JsonHelper.ToJson(ListStone[i]));
        }
        PlayerPrefs.SetString(listStoneKey, JsonHelper.ToJson(list));
    }
    /// <summary>
    /// This mirrors GetMap, parsing each inner string back into a List of int.
    /// </summary>
    public List<List<int>> GetListStone()
    {
        List<List<int>> _listStone = new List<List<int>>();
        List<string> stringList = JsonHelper.FromJson<string>(PlayerPrefs.GetString(listStoneKey));
        for (int i = 0; i < stringList.Count; i++)
        {
            _listStone.Add(JsonHelper.FromJson<int>(stringList[i]));
        }
        return _listStone;
    }
}
