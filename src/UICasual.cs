/*
 * Casual-mode HUD. It shows level, target, coin, score and best from ControlGame,
 * CasualGameManager and GameManager. At start it fills item prices from ControlItem; when UIStart
 * has coins off, it hides the coin image, item bar and reward popup and moves the level, target
 * and score elements. Every frame the video button is shown only while ManagerAds reports a
 * rewarded video is ready. A completed video shows the reward popup for 2 seconds, then adds 10
 * coins, saves them and redraws the coin text.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
public class UICasual : MonoBehaviour
{
    public static UICasual instance;
    public Text levelText;
    public Text targetText;
    public Text coinText;
    public Text scoreText;
    public Text bestText;
    public Button ShowVideo;
    public Button leaderBoard;
    public Button leaderBoard2;
    public GameObject item;
    public GameObject rewardCoin;
    public GameObject pauseMenu; // Nút dừng game
    public Image target;
    public Image CoinImage;
    public Text coinBreak;
    public Text coinChange1;
    public Text coinChange9;
    public bool isDisplay;
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
    }
    /// <summary>
    /// Start runs after every Awake in the scene, so singletons that assign their instance in Awake
    /// are set by the time it reads ControlItem, UIStart and ControlGame.
    /// </summary>
    void Start()
    {
        coinBreak.text = ControlItem.instance.coinItemBreak.ToString();
        coinChange1.text = ControlItem.instance.coinItemChange1.ToString();
        coinChange9.text = ControlItem.instance.coinItemChange9.ToString();
        rewardCoin.SetActive(false);
        pauseMenu.SetActive(false);
        if (!UIStart.instance.isUseCoin)
        {
            CoinImage.gameObject.SetActive(false);
            levelText.rectTransform.localPosition = new Vector3(-15.5f, 0);
            target.rectTransform.localPosition = new Vector3(24, 12);
            scoreText.rectTransform.localPosition = new Vector3(110, 625.5f);
            rewardCoin.SetActive(false);
            item.SetActive(false);
        }    
        if (!ControlGame.instance.leaderBoard.GetComponent<TestGameServices>().isUseLeaderBoard)
        {
            leaderBoard.gameObject.SetActive(false);
            leaderBoard2.gameObject.SetActive(false);
        }    
    }

    void Update()
    {
        // This is polled each frame, so the button follows ad availability without any event.
        if (ManagerAds.Ins.IsRewardVideoAvailable())
        {
            ShowVideo.gameObject.SetActive(true);
        }
        else
        {
            ShowVideo.gameObject.SetActive(false);
        }    
    }    
    
    public void Show()
    {
        // Only a true result starts the reward; a skipped or failed video gives nothing.
        ManagerAds.Ins.ShowRewardedVideo((a) =>
        {
            if (a)
            {
                StartCoroutine(AddRewardCoin());
            }
        });
    }                                           
    
    /// <summary>
    /// The coins are added after the wait. If this object is disabled or destroyed during those 2
    /// seconds, the coroutine stops and no coins are added.
    /// </summary>
    public IEnumerator AddRewardCoin()
    {
        rewardCoin.SetActive(true);
        yield return new WaitForSeconds(2);
        rewardCoin.SetActive(false);
        GameManager.coin += 10;
        GameManager.SetCoin();
        // This goes through the static instance rather than this; they are the same object while
        // only one UICasual exists.
        instance.DisplayCoin();
    }

    public IEnumerator DisplayScore()
    {
        scoreText.text = ControlGame.instance.score.ToString();
        if (!isDisplay)
        {
            isDisplay = true;
            isDisplay = false;
        }
        yield return null;
    }

    public void DisplayBest()
    {
        bestText.text = ControlGame.instance.best.ToString();
    }

    public void DisplayCoin()
    {
        coinText.text = GameManager.coin.ToString();
    }

    public void DisplayTarget()
    {
        targetText.text = ControlGame.instance.target.ToString();
    }

    /// <summary>
    /// This reads CasualGameManager.instance, so that manager must exist when it runs.
    /// </summary>
    public void DisplayLevel()
    {
        levelText.text = CasualGameManager.instance.level.ToString();
    }

    /// <summary>
    /// DisplayScore is a coroutine, but it sets the score text before its first yield. That part
    /// runs inside StartCoroutine, so all five texts are updated before Display returns.
    /// </summary>
    public void Display()
    {
        DisplayBest();
        DisplayLevel();
        DisplayCoin();
        StartCoroutine(DisplayScore());
        DisplayTarget();
    }
}
