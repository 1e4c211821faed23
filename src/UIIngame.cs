/*
 * In-game overlay. It switches between the Casual and Classic/Survival HUDs and between the play,
 * lost and game-over panels, filling the game-over texts from ControlGame. After a break it picks
 * a combo sound and sprite from BreakField's size and, for larger breaks, animates a pop-in image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIIngame : MonoBehaviour
{
    #region Singleton
    public static UIIngame instance;
    #endregion

    public Sprite[] comboSprite;
    public AudioClip[] comboAudio;
    public GameObject CasualMenu;
    public GameObject ClassicAndSurvivalMenu;
    public GameObject gameOverMenu;
    public GameObject lostMenu;
    public Image coolImage;
    public Image lostCoinText;
    public Image highScoreImage;
    public Text gameMode;
    public Text GameOverScoreText;
    public Text GameOverBestText;
    public Text bonusText;
    public Text coinWinLevel;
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
        // The image is hidden on wake, so it only appears through SpawnImage.
        coolImage.gameObject.SetActive(false);
    }

    void Start()
    {
        // Start forces Play mode, which hides both the lost and game-over panels.
        ChangeMode((int)IngameMode.Play);
    }

    /// <summary>
    /// Branches are checked from the largest threshold down, so the first match wins. For example,
    /// a count of 8 fails 11 and 9, matches 7 and uses index 2, then animates because 8 ≥ 5. Counts
    /// of 3 or 4 use index 0 without animation, and below 3 nothing plays. Both arrays need at
    /// least five entries.
    /// </summary>
    public void ShowComboEffect()
    {
        if (ControlGame.instance.BreakField.Count >= 11)
        {
            ControlGame.instance.SpawnAudio(comboAudio[4]);
            coolImage.sprite = comboSprite[4];
        }
        else if (ControlGame.instance.BreakField.Count >= 9)
        {
            ControlGame.instance.SpawnAudio(comboAudio[3]);
            coolImage.sprite = comboSprite[3];
        }
        else if (ControlGame.instance.BreakField.Count >= 7)
        {
            ControlGame.instance.SpawnAudio(comboAudio[2]);
            coolImage.sprite = comboSprite[2];
        }
        else if (ControlGame.instance.BreakField.Count >= 5)
        {
            ControlGame.instance.SpawnAudio(comboAudio[1]);
            coolImage.sprite = comboSprite[1];
        }
        else if (ControlGame.instance.BreakField.Count >= 3)
        {
            ControlGame.instance.SpawnAudio(comboAudio[0]);
            coolImage.sprite = comboSprite[0];
        }
        if (ControlGame.instance.BreakField.Count >= 5)
        {
            StartCoroutine(SpawnImage());
        }   
    }
    public void DisplayCoinWinLevel(int coin)
    {
        coinWinLevel.text = coin.ToString();
    }
    /// <summary>
    /// The first loop scales through 0.5, 0.6 … 1.1 and stops before 1.2. The second loop sets 1.2
    /// and then 1.1, stopping before 1.0. That makes nine steps of 0.028 seconds, about 0.25
    /// seconds, then a one-second hold before hiding. The z scale is 0, and each call restarts at
    /// 0.5.
    /// </summary>
    public IEnumerator SpawnImage()
    {
        coolImage.gameObject.SetActive(true);
        for (int i = 50; i < 120; i+=10)
        {
            coolImage.rectTransform.localScale = new Vector3(i / 100f, i / 100f, 0);
            yield return new WaitForSeconds(0.028f);
        }
        for (int i = 120; i > 100; i-=10)
        {
            coolImage.rectTransform.localScale = new Vector3(i / 100f, i / 100f, 0);
            yield return new WaitForSeconds(0.028f);
        }
        yield return new WaitForSeconds(1f);
        coolImage.gameObject.SetActive(false);
    }    
   /// <summary>
   /// The int is cast to IngameMenu, and a value matching no case leaves both menus as they are.
   /// </summary>
   public void ChangeMenu(int menu)
    {
        switch((IngameMenu)menu)
        {
            case IngameMenu.Casual:
                CasualMenu.SetActive(true);
                ClassicAndSurvivalMenu.SetActive(false);
                break;
            case IngameMenu.ClassicAndSurvival:
                CasualMenu.SetActive(false);
                ClassicAndSurvivalMenu.SetActive(true);
                break;
        }    
    }

    public void ChangeMode(int mode)
    {
        // The int is cast to IngameMode, and a value matching no case changes no panel.
        switch ((IngameMode)mode)
        {
            case IngameMode.Play:
                lostMenu.SetActive(false);
                gameOverMenu.SetActive(false);
                break;
            case IngameMode.Lost:
                // The lost-coin image is shown only in Casual mode with coins enabled, and hidden
                // otherwise.
                lostCoinText.gameObject.SetActive(ControlGame.instance.gameMode == GameMode.Casual && UIStart.instance.isUseCoin);
                lostMenu.SetActive(true);
                gameOverMenu.SetActive(false);
                break;
            // Texts are filled before the menu is shown. Callers run ControlGame.SetBest after
            // this, so on a new best the best text still shows the previous best.
            case IngameMode.GameOver:
                gameMode.text = ControlGame.instance.gameMode.ToString();
                GameOverScoreText.text = ControlGame.instance.score.ToString();
                GameOverBestText.text = ControlGame.instance.best.ToString();
                lostMenu.SetActive(false);
                gameOverMenu.SetActive(true);
                break;
        }
    }

    public void DisplayBonusText(int bonus)
    {
        bonusText.text = bonus.ToString();
    }   
    
    public void ShowHighScoreImage(bool isHighScore)
    {
        highScoreImage.gameObject.SetActive(isHighScore);
    }
}
