/*
 * Creates a SpawnPool on this object on wake and exposes it through the static Pool used for item
 * effect spawns.
 */
using PathologicalGames;
using UnityEngine;

public class EffectPool : MonoBehaviour
{
    public static SpawnPool Pool;
    void Awake()
    {
        Pool = gameObject.AddComponent<SpawnPool>();
    }
}
