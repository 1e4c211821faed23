using System.Collections;
using UnityEngine;

public class MoveScoreObject : MonoBehaviour
{
    /// <summary>
    /// Lifts the score label for 0.5 s, then returns it to ScoreObjectPool.
    /// </summary>
    public IEnumerator Despawn()
    {
        for (int i = 0; i < 10; i++)
        {
            transform.position += new Vector3(0, 0.05f, 0);
            yield return new WaitForSeconds(0.05f);
        }
        ScoreObjectPool.Pool.Despawn(transform);
    }
}
