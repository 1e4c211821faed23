/*
 * On Awake, adds a SpawnPool and keeps it in the static soundPool for other scripts.
 */
using PathologicalGames;
using UnityEngine;

public class SoundPool : MonoBehaviour
{
    public static SpawnPool soundPool;
    void Awake()
    {
        soundPool = gameObject.AddComponent<SpawnPool>();
    }
}
