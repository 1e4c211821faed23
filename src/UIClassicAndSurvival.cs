/*
 * HUD for the Classic and Survival modes. It shows best and score from ControlGame and toggles
 * which of the two mode images is visible; Display draws all three.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIClassicAndSurvival : MonoBehaviour
{
    public static UIClassicAndSurvival instance;
    public Text bestText;
    public Text scoreText;
    public Image classic;
    public Image survival;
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
        isDisplay = false;
    }

    public void DisplayBest()
    {
        bestText.text = ControlGame.instance.best.ToString();
    }
    /// <summary>
    /// The text is set before the first yield, so it updates as soon as StartCoroutine is called.
    /// </summary>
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

    public void DisplayMode()
    {
        // Any other mode matches no case and leaves both images as they were.
        switch (ControlGame.instance.gameMode)
        {
            case GameMode.Classic:
                classic.gameObject.SetActive(true);
                survival.gameObject.SetActive(false);
                break;
            case GameMode.Survival:
                classic.gameObject.SetActive(false);
                survival.gameObject.SetActive(true);
                break;
        }
    }
    public void Display()
    {
        DisplayBest();
        DisplayMode();
        StartCoroutine(DisplayScore());
    }
}
