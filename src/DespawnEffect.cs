/*
 * A coroutine that, when started on an active effect, returns it to EffectPool after 3 seconds. It
 * does nothing until a caller starts it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DespawnEffect : MonoBehaviour
{
    public IEnumerator Despawn()
    {
        if (gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(3f);
            EffectPool.Pool.Despawn(transform);
        }    
    }
}
