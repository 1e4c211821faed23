/*
 * On Awake, adds a SpawnPool and keeps it in the static Pool for other scripts.
 */
using PathologicalGames;
using UnityEngine;

public class ScoreObjectPool : MonoBehaviour
{
    public static SpawnPool Pool;
    void Awake()
    {
        Pool = gameObject.AddComponent<SpawnPool>();
    }
}
