/*
 * Returns a pooled audio object to SoundPool once its clip has played. Update starts one timer per
 * activation, and isWait blocks a second timer until the coroutine clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DespawnAudio : MonoBehaviour
{
    bool isWait;
    void Start()
    {
        isWait = false;
    }

    private void Update()
    {
        if (gameObject.activeInHierarchy && !isWait)
        {
            StartCoroutine(Despawn());
            isWait = true;
        }    
    }
    IEnumerator Despawn()
    {
        // This needs an AudioSource with a clip assigned, since the wait length is read from it.
        yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length);
        SoundPool.soundPool.Despawn(transform);
        isWait = false;
    }
}
