/*
 * Builds a whole game scene out of bare game objects and drives it from text commands. The
 * constructor clears any earlier scene. It then puts template objects under an inactive Prefabs
 * root and live objects under a Scene root that stays inactive until every field is set, and
 * records each button's action in buttons under a command string. Press turns a command into
 * either OnMouseDown on the box at a board cell, or the action of the first registered button that
 * is on screen and enabled. Do wraps Press with console capture and steps the player loop until no
 * coroutine waits, then appends Print, which lists the active canvas panels and draws the board
 * from the active boxes in BoxPool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scene in code with blank art, turns typed commands into the
/// scene's taps and button presses, steps frames and prints what is on screen.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Maps a command (its words joined by single spaces) to every button registered under it, in
    /// the order AddButton was called. "replay", "home" and "leaderboard" each have several
    /// buttons, so Press takes the first one that is on screen.
    /// </summary>
    readonly Dictionary<string, List<KeyValuePair<GameObject, Action>>> buttons = new Dictionary<string, List<KeyValuePair<GameObject, Action>>>();
    /// <summary>
    /// Root of the templates that the pools copy; kept inactive, so the templates' own scripts are
    /// never awoken or updated.
    /// </summary>
    readonly GameObject prefabs;
    /// <summary>
    /// Root of the UI panels; Print walks its children.
    /// </summary>
    readonly GameObject canvas;

    /// <summary>
    /// Destroys the scene before it, builds this one inactive, then activates it, so that every
    /// Awake finds what it reads: the mode managers and pools first, ControlGame before the UI.
    /// </summary>
    public GameScene(bool useLeaderBoard)
    {
        // Destroys every object of an earlier GameScene and drops its coroutines, so a second
        // instance starts from nothing; the static pools are set again by the new Awakes.
        PlayerLoop.Clear();
        // A 1080 by 1920 portrait screen, which the background size below is derived from.
        UnityEngine.Screen.width = 1080;
        UnityEngine.Screen.height = 1920;
        prefabs = Make("Prefabs", null);
        // Deactivated before anything is added under it, so no template script ever Awakes.
        prefabs.SetActive(false);
        GameObject scene = Make("Scene", null);
        // AddComponent on an inactive object defers Awake, so every field below is in place before
        // any script reads it.
        scene.SetActive(false);
        Make("Main Camera", scene).AddComponent<Camera>().orthographicSize = 5;
        Make("EventSystem", scene).AddComponent<EventSystem>();
        // Wake visits components and then children in the order they were added, so the order of
        // these lines is the order of the Awakes.
        Make("ClassicGameManager", scene).AddComponent<ClassicGameManager>();
        Make("SurvivalGameManager", scene).AddComponent<SurvivalGameManager>();
        Make("CasualGameManager", scene).AddComponent<CasualGameManager>();
        Make("EffectPool", scene).AddComponent<EffectPool>();
        Make("BoxPool", scene).AddComponent<BoxPool>();
        Make("BackPool", scene).AddComponent<BackPool>();
        Make("ScoreObjectPool", scene).AddComponent<ScoreObjectPool>();
        Make("SoundPool", scene).AddComponent<SoundPool>();

        // Its fields are all assigned while the scene is inactive, before its Awake can run.
        ControlGame game = Make("ControlGame", scene).AddComponent<ControlGame>();
        game.leaderBoard = Make("LeaderBoard", scene);
        game.leaderBoard.AddComponent<TestGameServices>().isUseLeaderBoard = useLeaderBoard;
        game.background = Make("Background", scene);
        // The camera's view: 10 high and 10 * 1080 / 1920 wide.
        game.background.AddComponent<SpriteRenderer>().bounds.size = new Vector3(5.625f, 10);
        game.playField = Make("PlayField", scene);
        game.line = Make("Line", scene);
        game.breaker = Clip("Breaker");
        game.gameOver = Clip("GameOver");
        game.gameStart = Clip("GameStart");
        game.Audio = Make("Audio", prefabs);
        game.Audio.AddComponent<AudioSource>();
        game.Audio.AddComponent<DespawnAudio>();
        // One template per BoxColor from Blue to Stone; Space gets none. Print shows the first
        // letter of a spawned copy's name, e.g. "Red(Clone)" gives R.
        game.Box = new GameObject[6];
        for (int i = 0; i < game.Box.Length; i++)
        {
            game.Box[i] = Make(((BoxColor)i).ToString(), prefabs);
            game.Box[i].AddComponent<MoveBox>();
        }
        game.Box[(int)BoxColor.Stone].AddComponent<ControlStoneBox>();
        // The stone's Value text lets Print show the stone's number instead of a letter.
        AddText("Value", game.Box[(int)BoxColor.Stone]);
        game.back0 = Make("Back0", prefabs);
        game.back1 = Make("Back1", prefabs);
        game.scoreObject = Make("ScoreObject", prefabs);
        game.scoreObject.AddComponent<MoveScoreObject>();
        AddText("Points", game.scoreObject);
        game.BreakEffect = Effect("BreakEffect");
        game.BreakEffect2 = Effect("BreakEffect2");
        game.ScoreEffect = Effect("ScoreEffect");
        ControlItem items = Make("ControlItem", scene).AddComponent<ControlItem>();
        // Coin prices in the order of the Item enum: Break, Change1, Change9.
        items.coinItemBreak = 40;
        items.coinItemChange1 = 20;
        items.coinItemChange9 = 60;
        items.itemEffect = Make("ItemEffect", prefabs);

        canvas = game.MenuGame = Make("Canvas", scene);
        game.startMenu = Make("StartMenu", canvas);
        UIStart start = game.startMenu.AddComponent<UIStart>();
        start.isUseCoin = true;
        // The "leaderboard" command is also registered on two buttons of the casual menu;
        // whichever is on screen first in that order is pressed.
        start.leaderBoard = AddButton("leaderboard", "LeaderBoard", game.startMenu, start.ShowLeaderBoard);
        AddButton("casual", "Casual", game.startMenu, () => game.ChangeGameMode((int)GameMode.Casual));
        AddButton("classic", "Classic", game.startMenu, () => game.ChangeGameMode((int)GameMode.Classic));
        AddButton("survival", "Survival", game.startMenu, () => game.ChangeGameMode((int)GameMode.Survival));
        GameObject gift = Make("DailyReward", game.startMenu);
        GameObject content = Make("Content", gift);
        for (int i = 0; i < 3; i++)
        {
            // A copy per pass, because the loop variable is shared; capturing i would make all
            // three actions see 3.
            int slot = i;
            AddCoin reward = Make("Slot" + i, content).AddComponent<AddCoin>();
            reward.Content = content;
            reward.Gift = gift;
            reward.clickDailyReward = Clip("DailyReward");
            AddText("Coins", reward.gameObject);
            // Commands "daily 0" to "daily 2", each claiming its own slot.
            AddButton("daily " + i, "Claim", reward.gameObject, () => reward.UpdateTime(slot)).gameObject.AddComponent<Image>();
        }

        game.ingameMenu = Make("IngameMenu", canvas);
        UIIngame ingame = game.ingameMenu.AddComponent<UIIngame>();
        // Five combo sprites and clips, named Combo1 to Combo5.
        ingame.comboSprite = new Sprite[5];
        ingame.comboAudio = new AudioClip[5];
        for (int i = 0; i < 5; i++)
        {
            ingame.comboSprite[i] = new Sprite { name = "Combo" + (i + 1) };
            ingame.comboAudio[i] = Clip("Combo" + (i + 1));
        }
        ingame.CasualMenu = Make("CasualMenu", game.ingameMenu);
        UICasual casual = ingame.CasualMenu.AddComponent<UICasual>();
        casual.levelText = AddText("Level", ingame.CasualMenu);
        casual.targetText = AddText("Target", ingame.CasualMenu);
        casual.coinText = AddText("Coins", ingame.CasualMenu);
        casual.scoreText = AddText("Score", ingame.CasualMenu);
        casual.bestText = AddText("Best", ingame.CasualMenu);
        casual.target = AddImage("TargetIcon", ingame.CasualMenu);
        casual.CoinImage = AddImage("CoinIcon", ingame.CasualMenu);
        casual.ShowVideo = AddButton("video", "Video", ingame.CasualMenu, casual.Show);
        casual.leaderBoard = AddButton("leaderboard", "LeaderBoard", ingame.CasualMenu, start.ShowLeaderBoard);
        casual.leaderBoard2 = AddButton("leaderboard", "LeaderBoard2", ingame.CasualMenu, start.ShowLeaderBoard);
        casual.rewardCoin = Make("RewardCoins", ingame.CasualMenu);
        casual.item = Make("Items", ingame.CasualMenu);
        // Commands "item 0" to "item 2" use the items in Item order; the price labels are Text
        // components on the button objects themselves.
        casual.coinBreak = AddButton("item 0", "Break", casual.item, () => items.UseItem(0)).gameObject.AddComponent<Text>();
        casual.coinChange1 = AddButton("item 1", "Change1", casual.item, () => items.UseItem(1)).gameObject.AddComponent<Text>();
        casual.coinChange9 = AddButton("item 2", "Change9", casual.item, () => items.UseItem(2)).gameObject.AddComponent<Text>();

        ingame.ClassicAndSurvivalMenu = Make("ClassicAndSurvivalMenu", game.ingameMenu);
        UIClassicAndSurvival other = ingame.ClassicAndSurvivalMenu.AddComponent<UIClassicAndSurvival>();
        other.scoreText = AddText("Score", ingame.ClassicAndSurvivalMenu);
        other.bestText = AddText("Best", ingame.ClassicAndSurvivalMenu);
        other.classic = AddImage("Classic", ingame.ClassicAndSurvivalMenu);
        other.survival = AddImage("Survival", ingame.ClassicAndSurvivalMenu);

        // Shared by the pause, continue, replay and home actions below.
        GameObject pauseMenu = casual.pauseMenu = Make("PauseMenu", game.ingameMenu);
        // Both hide the pause menu before acting; the game-over menu reuses them, where hiding is
        // harmless.
        Action replay = () => { pauseMenu.SetActive(false); game.Replay(); };
        Action home = () => { pauseMenu.SetActive(false); game.ChangeMenu((int)Menu.Start); };
        AddButton("pause", "Pause", game.ingameMenu, () => { game.Pause(); pauseMenu.SetActive(true); });
        AddButton("continue", "Continue", pauseMenu, () => { game.Continue(); pauseMenu.SetActive(false); });
        AddButton("replay", "Replay", pauseMenu, replay);
        AddButton("home", "Home", pauseMenu, home);
        // Hidden at start, so only "pause" brings up continue, replay and home.
        pauseMenu.SetActive(false);
        ingame.lostMenu = Make("LostMenu", game.ingameMenu);
        ingame.bonusText = AddText("Bonus", ingame.lostMenu);
        ingame.coinWinLevel = AddText("CoinsWon", ingame.lostMenu);
        ingame.lostCoinText = AddImage("CoinIcon", ingame.lostMenu);
        ingame.gameOverMenu = Make("GameOverMenu", game.ingameMenu);
        ingame.gameMode = AddText("Mode", ingame.gameOverMenu);
        ingame.GameOverScoreText = AddText("Score", ingame.gameOverMenu);
        ingame.GameOverBestText = AddText("Best", ingame.gameOverMenu);
        ingame.highScoreImage = AddImage("NewBest", ingame.gameOverMenu);
        AddButton("replay", "Replay", ingame.gameOverMenu, replay);
        AddButton("home", "Home", ingame.gameOverMenu, home);
        ingame.coolImage = AddImage("Combo", game.ingameMenu);
        // Activation runs Wake over the whole tree, calling every Awake in hierarchy order.
        scene.SetActive(true);
    }

    /// <summary>
    /// Does what the command's tap or button press does, without stepping frames. Returns why
    /// nothing was done, or null.
    /// </summary>
    public string Press(string command)
    {
        // Empty entries are dropped, so " tap  2 3 " and "tap 2 3" are the same command; key is
        // this normalised form for lookup and messages.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string key = string.Join(" ", words);
        // Example: "tap 0 4" looks for the box whose MoveBox.vt equals Location(0, 4); row 0 is
        // the bottom row that Print draws last.
        if (words.Length == 3 && words[0] == "tap" && int.TryParse(words[1], out int row) && int.TryParse(words[2], out int column))
        {
            Transform box = BoxAt(row, column);
            if (box == null)
            {
                return "No box at row " + row + ", column " + column + ".";
            }
            // Calls OnMouseDown on every script of the box, as a click would.
            box.gameObject.SendMessage("OnMouseDown");
            return null;
        }
        // An empty command, like the first one Main sends, does nothing here but still lets Do
        // step frames and print the screen.
        if (words.Length == 0)
        {
            return null;
        }
        if (!buttons.TryGetValue(key, out List<KeyValuePair<GameObject, Action>> pressable))
        {
            return "Unknown command: " + key;
        }
        foreach (KeyValuePair<GameObject, Action> button in pressable)
        {
            // AddButton always adds a Button, so GetComponent is not null here; a button shown as
            // "(off)" is skipped.
            if (button.Key.activeInHierarchy && button.Key.GetComponent<Button>().enabled)
            {
                button.Value();
                return null;
            }
        }
        return "No button for " + key + " on screen.";
    }

    /// <summary>
    /// Presses, steps frames until no routine is waiting, and returns what was printed meanwhile
    /// followed by the screen.
    /// </summary>
    public string Do(string command)
    {
        // Everything the scripts write during the press and the frames is collected; the finally
        // block restores the real console even if a script throws.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            string refused = Press(command);
            if (refused != null)
            {
                // The refusal is placed ahead of anything the frames print.
                printed.WriteLine(refused);
            }
            // At least one frame is stepped, even after a refused command.
            PlayerLoop.RunUntilIdle();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed + Print();
    }

    /// <summary>
    /// The active panels with their texts and buttons, then the board from the boxes on screen, top
    /// row first: a letter for each colour, a stone's value, '.' for an empty cell.
    /// </summary>
    public string Print()
    {
        // The ---- line separates one screen from the text printed before it.
        StringBuilder screen = new StringBuilder("----\n");
        for (int i = 0; i < canvas.transform.childCount; i++)
        {
            PrintPanel(canvas.transform.GetChild(i).gameObject, "", screen);
        }
        // Shown while an item has been chosen but not yet used.
        if (ControlItem.instance.isUseItem)
        {
            screen.AppendLine("Item chosen: " + ControlItem.instance._item);
        }
        // The board appears only while the in-game menu is active.
        if (ControlGame.instance.ingameMenu.activeSelf)
        {
            int size = ControlGame.instance.size;
            // Indexed [row, column]; a null cell is printed as '.'.
            string[,] cells = new string[size, size];
            // Despawned boxes stay children of the pool but are inactive, so they are skipped.
            for (int i = 0; i < BoxPool.Pool.transform.childCount; i++)
            {
                Transform box = BoxPool.Pool.transform.GetChild(i);
                if (box.gameObject.activeInHierarchy)
                {
                    Location vt = box.GetComponent<MoveBox>().vt;
                    Text value = box.GetComponentInChildren<Text>();
                    // A stone shows its Value text, which GetComponentInChildren finds on the
                    // child; other boxes have no Text and show their initial.
                    cells[vt.x, vt.y] = value != null ? value.text : box.gameObject.name.Substring(0, 1);
                }
            }
            screen.AppendLine("Board:");
            // Rows go from size - 1 down to 0, so with size 3 the lines are rows 2, 1, 0; columns
            // go left to right.
            for (int x = size - 1; x >= 0; x--)
            {
                for (int y = 0; y < size; y++)
                {
                    screen.Append(' ').Append(cells[x, y] ?? ".");
                }
                screen.AppendLine();
            }
        }
        return screen.ToString();
    }

    /// <summary>
    /// One line for an active panel with its active leaves; the panels in it follow, indented.
    /// </summary>
    static void PrintPanel(GameObject panel, string indent, StringBuilder screen)
    {
        // Only the panel's own flag is checked; its parents were already checked by the calls
        // above it.
        if (!panel.activeSelf)
        {
            return;
        }
        screen.Append(indent).Append(panel.name).Append(':');
        for (int i = 0; i < panel.transform.childCount; i++)
        {
            GameObject leaf = panel.transform.GetChild(i).gameObject;
            // Only children without children of their own go on this line; the others are printed
            // below as sub-panels.
            if (leaf.activeSelf && leaf.transform.childCount == 0)
            {
                Text text = leaf.GetComponent<Text>();
                Button button = leaf.GetComponent<Button>();
                // Example: an active Text named Score showing 120 prints " Score=120"; a disabled
                // button named Break prints " Break(off)".
                screen.Append(' ').Append(leaf.name).Append(text != null ? "=" + text.text : "").Append(button != null && !button.enabled ? "(off)" : "");
            }
        }
        screen.AppendLine();
        for (int i = 0; i < panel.transform.childCount; i++)
        {
            // The recursive call itself skips the sub-panel if it is inactive.
            if (panel.transform.GetChild(i).childCount > 0)
            {
                PrintPanel(panel.transform.GetChild(i).gameObject, indent + "  ", screen);
            }
        }
    }

    /// <summary>
    /// Returns the first active box whose vt matches (row, column), or null for an empty cell or
    /// one off the board.
    /// </summary>
    static Transform BoxAt(int row, int column)
    {
        for (int i = 0; i < BoxPool.Pool.transform.childCount; i++)
        {
            Transform box = BoxPool.Pool.transform.GetChild(i);
            if (box.gameObject.activeInHierarchy && box.GetComponent<MoveBox>().vt == new Location(row, column))
            {
                return box;
            }
        }
        return null;
    }

    /// <summary>
    /// The action is kept in buttons, not on the Button component; the component only carries the
    /// enabled flag that Press and PrintPanel read.
    /// </summary>
    Button AddButton(string command, string name, GameObject parent, Action onClick)
    {
        GameObject button = Make(name, parent);
        if (!buttons.ContainsKey(command))
        {
            buttons[command] = new List<KeyValuePair<GameObject, Action>>();
        }
        buttons[command].Add(new KeyValuePair<GameObject, Action>(button, onClick));
        return button.AddComponent<Button>();
    }

    /// <summary>
    /// An effect template under prefabs, with a ParticleSystem and a DespawnEffect.
    /// </summary>
    GameObject Effect(string name)
    {
        GameObject effect = Make(name, prefabs);
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<DespawnEffect>();
        return effect;
    }

    /// <summary>
    /// SetParent also runs Wake, which does nothing under an inactive parent; a null parent leaves
    /// a root.
    /// </summary>
    static GameObject Make(string name, GameObject parent)
    {
        GameObject gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent.transform);
        }
        return gameObject;
    }

    static Text AddText(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    static Image AddImage(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Image>();
    }

    /// <summary>
    /// A named blank clip, 0.5 seconds long.
    /// </summary>
    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name, length = 0.5f };
    }
}
