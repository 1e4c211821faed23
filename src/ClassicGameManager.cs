/*
 * Classic-mode save manager: a persistent singleton that sets a 14×14 board and its own map key,
 * then runs the base FirstTimePlay with its marker key, which also prefixes its score, best and
 * map entries.
 */
using UnityEngine;

public class ClassicGameManager : GameManager
{
    #region Singleton
    public static ClassicGameManager instance;
    #endregion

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
        size = 14;
        mapKey = "ClassicMap";
        FirstTimePlay("FirstClassic2222222222222");
    }
} 
