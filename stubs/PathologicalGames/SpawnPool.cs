// Stand-in for the PathologicalGames pooling library, which no registry serves: a small working
// pool with only the calls that the scripts make.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Every instance is a child of the pool's transform, and stays its child when despawned.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();

        /// <summary>
        /// Reuses a despawned instance of the prefab, keeping its state, else instantiates one.
        /// </summary>
        public Transform Spawn(GameObject prefab)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform instance = transform.GetChild(i);
                if (!instance.gameObject.activeSelf && prefabOf[instance] == prefab)
                {
                    instance.gameObject.SetActive(true);
                    return instance;
                }
            }
            Transform created = Instantiate(prefab).transform;
            prefabOf[created] = prefab;
            created.SetParent(transform);
            return created;
        }

        public Transform Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            Transform instance = Spawn(prefab);
            instance.position = position;
            return instance;
        }

        public void Despawn(Transform instance)
        {
            instance.gameObject.SetActive(false);
        }

        public void DespawnAll()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Despawn(transform.GetChild(i));
            }
        }
    }
}
