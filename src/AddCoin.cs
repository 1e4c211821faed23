/*
 * A daily-reward slot rolls its coin amount on wake and shows it in its child Text. On claim it
 * plays a sound, records the slot index in UIStart, and saves the current time and the raised
 * shared coin total. It then runs TurnOff, which first disables every other slot's button at once.
 * After that it hides those buttons one by one, 0.47 seconds apart, and finally hides Gift.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AddCoin : MonoBehaviour
{
    private int coin; // Số coin nhận được
    public GameObject Content;
    public GameObject Gift;
    public AudioClip clickDailyReward;
    void Awake()
    {
        // Random.Range with ints excludes the max, so coin is 70 to 130 in steps of 10.
        coin = Random.Range(7,14) * 10;
        GetComponentInChildren<Text>().text = coin.ToString();
    }

    /// <summary>
    /// vt is the index of the claimed child under Content. TurnOff reads it back through
    /// UIStart.rewardVT to leave that slot's button alone.
    /// </summary>
    public void UpdateTime(int vt)
    {
        ControlGame.instance.SpawnAudio(clickDailyReward);
        UIStart.instance.rewardVT = vt;
        // The claim time is saved here, and UIStart.Awake later subtracts GetTime from Now to get
        // the time since this claim.
        GameManager.time = System.DateTime.Now;
        GameManager.SetTime();
        GameManager.coin += coin;
        GameManager.SetCoin();
        StartCoroutine(TurnOff());
    }

    public IEnumerator TurnOff()
    {
        for (int i = 0; i < Content.transform.childCount; i++)
        {
            if (i != UIStart.instance.rewardVT)
            {
                Content.transform.GetChild(i).GetComponentInChildren<Image>().gameObject.GetComponentInChildren<Button>().enabled = false;
            }
        }
        for (int i = 0; i < Content.transform.childCount; i++)
        {
            if (i != UIStart.instance.rewardVT)
            {
                yield return new WaitForSeconds(0.47f);
                Content.transform.GetChild(i).GetComponentInChildren<Image>().gameObject.GetComponentInChildren<Button>().gameObject.SetActive(false);
            }
        }
        Gift.SetActive(false);
    }
}
