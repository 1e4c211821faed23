/*
 * Plays the game through the scene's commands as a player would, then checks the printed screen,
 * the saved boards and values, and the sounds and tiles in the pools. Each test sets its state
 * with the GameTest helpers or direct field writes before choosing a mode, since the mode shows
 * what is saved or set at that moment. Settled results are read from Do, while Press followed by
 * Print or Run catches the game partway through a clear or a timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing a player does, played through the start's commands.
/// </summary>
public class PlayTests : GameTest
{
    [Fact]
    public void StartWritesEachModesDefaultSaveAndLaterRunsLoadIt()
    {
        // With the leaderboard switched off the menu starts at Casual; the later start with it on
        // puts LeaderBoard first.
        string screen = Start(false);
        Assert.StartsWith("----\nStartMenu: Casual Classic Survival\n", screen);
        MatchCollection slots = Regex.Matches(screen, @"Slot\d: Coins=(\d+) Claim\n");
        Assert.Equal(3, slots.Count);
        // Each of the three daily slots offers between 70 and 130 coins, both bounds included.
        Assert.All(slots, slot => Assert.InRange(int.Parse(slot.Groups[1].Value), 70, 130));
        foreach (GameManager mode in new GameManager[] { CasualGameManager.instance, ClassicGameManager.instance, SurvivalGameManager.instance })
        {
            // A first run saves an all-empty board of the mode's size, and its score and best add
            // up to zero.
            Assert.Equal(Board(mode.size), Saved(mode));
            Assert.Equal(0, mode.GetScore() + mode.GetBest());
        }
        Assert.Equal(0, GameManager.GetCoin());
        Assert.Equal(1, CasualGameManager.instance.GetLevel());
        // The best goes into the save before the restart, so the classic screen afterwards reads
        // Best=300 from the save.
        ClassicGameManager.instance.best = 300;
        ClassicGameManager.instance.SetBest();
        Assert.StartsWith("----\nStartMenu: LeaderBoard Casual", Start());
        Assert.Contains("Best=300 Classic", scene.Do("classic"));
        // A save that holds coins but no mode's first-play key keeps the coins.
        File.WriteAllText(PlayerPrefs.Path, "{\"Coin\":\"50\"}");
        // Assigning the path to itself drops the cached values, so the file written by hand above
        // is read again.
        PlayerPrefs.Path = PlayerPrefs.Path;
        Start();
        Assert.Equal(50, GameManager.GetCoin());
    }

    [Fact]
    public void DailyRewardAddsTheChosenSlotsCoinsThenPutsThePanelAway()
    {
        // Only the Slot1 line is searched, so Coins is that slot's offer.
        int coins = Number(Regex.Match(Start(), "Slot1.*").Value, "Coins");
        scene.Press("daily 1");
        // Just after the claim, the two other slots' buttons are off while the claimed slot keeps
        // its Claim.
        Assert.Matches(@"Slot0: Coins=\d+ Claim\(off\)\n.*Slot1: Coins=\d+ Claim\n.*Slot2: Coins=\d+ Claim\(off\)\n", scene.Print());
        // Coins started at zero, so after claiming they equal the slot's offer exactly.
        Assert.Equal(coins, GameManager.GetCoin());
        // The claim time is saved as now, within the last minute.
        Assert.InRange(GameManager.GetTime(), DateTime.Now.AddMinutes(-1), DateTime.Now);
        Run(0.5f);
        // Half a second later slot 0's button is gone entirely while slot 2 still shows off.
        Assert.Matches(@"Slot0: Coins=\d+\n.*Slot1: Coins=\d+ Claim\n.*Slot2: Coins=\d+ Claim\(off\)\n", scene.Print());
        // Once settled the panel is gone, and the casual screen shows the claimed coins.
        Assert.DoesNotContain("DailyReward", scene.Do(""));
        Assert.Contains("Coins=" + coins + " ", scene.Do("casual"));
    }

    [Fact]
    public void LeaderboardSignsInOnceAndTheNextStartSignsInByItself()
    {
        Assert.DoesNotContain("signed in", Start());
        // The first leaderboard press signs in and shows the boards; the second only shows them.
        string first = scene.Do("leaderboard");
        Assert.Contains("signed in", first);
        Assert.Contains("leaderboards shown", first);
        string second = scene.Do("leaderboard");
        Assert.DoesNotContain("signed in", second);
        Assert.Contains("leaderboards shown", second);
        // The next start signs in by itself after the earlier sign-in.
        Assert.Contains("signed in", Start());
    }

    [Fact]
    public void ChoosingAModeShowsItsNewOrSavedBoardWithItsScoreAndBest()
    {
        Start();
        SetBoard(ClassicGameManager.instance, "RG", "GR");
        // Score and best are set on the fields without saving, yet the classic screen shows them.
        ClassicGameManager.instance.score = 30;
        ClassicGameManager.instance.best = 70;
        string casual = scene.Do("casual");
        // Casual still has its empty saved board, so choosing it deals a full 10 by 10 board using
        // all five colours, at level 1 with target 1000.
        Assert.Contains("CasualMenu: Level=1 Target=1000 Coins=0 Score=0 Best=0 ", casual);
        Assert.Equal(10, Rows(casual).Count);
        Assert.All(Rows(casual), row => Assert.Matches("^[BGPRY]{10}$", row));
        Assert.Equal(5, string.Concat(Rows(casual)).Distinct().Count());
        scene.Do("pause");
        scene.Do("home");
        string classic = scene.Do("classic");
        Assert.Contains("ClassicAndSurvivalMenu: Score=30 Best=70 Classic\n", classic);
        // Classic shows the board it was given, padded to 14 by 14 with empty cells.
        Assert.Equal(Board(14, "RG", "GR"), Rows(classic));
        scene.Do("pause");
        scene.Do("home");
        string survival = scene.Do("survival");
        Assert.Contains("ClassicAndSurvivalMenu: Score=0 Best=0 Survival\n", survival);
        Assert.Equal(14, Rows(survival).Count);
        Assert.All(Rows(survival), row => Assert.Matches("^[BGPRY]{14}$", row));
    }

    [Fact]
    public void TappingAGroupClearsItBoxByBoxTheBoxesAboveFallAndTheBoardIsSaved()
    {
        Start();
        // Row 0 is the bottom row; tapping row 0, column 0 takes the three R boxes at (0,0), (0,1)
        // and (1,0).
        SetBoard(CasualGameManager.instance, "RRBG", "RYGB", "GBYB");
        scene.Do("casual");
        scene.Press("tap 0 0");
        // Right after the press only the first box is gone, the other two R still showing, while
        // Combo1 plays.
        Assert.StartsWith(".RBG", Rows(scene.Print())[0]);
        Assert.Contains("Combo1", Sounds());
        string screen = scene.Do("");
        // Three boxes score 45, that is 5 times 3 squared.
        Assert.Contains(" Score=45 ", screen);
        // Column 0 keeps only G, which falls to row 0; column 1 keeps Y and B, which drop one row
        // each; the save matches the screen.
        Assert.Equal(Board(10, "GYBG", ".BGB", "..YB"), Rows(screen));
        Assert.Equal(Board(10, "GYBG", ".BGB", "..YB"), Saved(CasualGameManager.instance));
        // A lone Y forms no group, so the tap changes nothing.
        Assert.Equal(screen, scene.Do("tap 2 2"));
    }

    [Fact]
    public void ClearingACasualBoardAtItsTargetPaysCoinsAndStartsTheNextLevel()
    {
        Start();
        // Level 3 targets 5100; 4000 plus the pair's 20 plus a bonus of 2000 less 20 times one
        // leftover squared, 1980, makes 6000.
        SetLevel(3);
        CasualGameManager.instance.score = 4000;
        SetBoard(CasualGameManager.instance, "RRB");
        Assert.Contains("Level=3 Target=5100 Coins=0 Score=4000 ", scene.Do("casual"));
        scene.Press("tap 0 0");
        Run(1);
        // The end panel shows the bonus and the 7 coins won before the level moves on.
        Assert.Contains("LostMenu: Bonus=1980 CoinsWon=7 CoinIcon\n", scene.Print());
        string screen = scene.Do("");
        // Passing the target pays the 7 coins, moves to level 4 with target 6900, keeps the score
        // and deals a full new board.
        Assert.Contains("Level=4 Target=6900 Coins=7 Score=6000 ", screen);
        Assert.DoesNotContain("LostMenu", screen);
        Assert.All(Rows(screen), row => Assert.Matches("^[BGPRY]{10}$", row));
    }

    [Fact]
    public void SurvivalTurnsLeftoversToStonesAndDropsANewWave()
    {
        Start();
        // Stones 3 and 2 sit at the left of row 0, and the RR pair in row 1 is the only group.
        SetBoard(SurvivalGameManager.instance, "32BG", "..RR");
        scene.Do("survival");
        string screen = scene.Do("tap 1 2");
        // After the pair goes, the stones rise to 4 and 3, the leftover B and G become stones of
        // 1, and every other cell gets a new box.
        Assert.Matches("^4311[BGPRY]{10}$", Rows(screen)[0]);
        Assert.All(Rows(screen).Skip(1), row => Assert.Matches("^[BGPRY]{14}$", row));
        Assert.Contains("Score=20 Best=0 Survival", screen);
    }

    [Fact]
    public void BreakItemClearsTheSquareAroundACornerBoxForItsPrice()
    {
        Start();
        SetCoins(100);
        SetBoard(CasualGameManager.instance, "BGBY", "GBGY", "BGBY");
        scene.Do("casual");
        // Item 0 is Break, priced 40 in the casual item list.
        Assert.Contains("Item chosen: Break", scene.Do("item 0"));
        string screen = scene.Do("tap 0 0");
        // Breaking the 2 by 2 square at the corner costs 40 of the 100 coins and scores 80 for
        // four boxes, though they are not one colour.
        Assert.Contains("Coins=60 Score=80 ", screen);
        Assert.Equal(Board(10, "BGBY", "..GY", "..BY"), Rows(screen));
        // The item is put down after one use.
        Assert.DoesNotContain("Item chosen", screen);
    }

    [Fact]
    public void RewardedVideoShowsTheBannerForTwoSecondsThenAddsTenCoins()
    {
        Start();
        Assert.Contains(" Video ", scene.Do("casual"));
        scene.Press("video");
        // At 1.9 seconds the banner still shows and no coins are paid yet.
        Run(1.9f);
        Assert.Contains("RewardCoins", scene.Print());
        Assert.Equal(0, GameManager.GetCoin());
        // Settling the screen passes the two seconds, takes the banner away and adds 10 coins,
        // which are saved too.
        string screen = scene.Do("");
        Assert.DoesNotContain("RewardCoins", screen);
        Assert.Contains("Coins=10 ", screen);
        Assert.Equal(10, GameManager.GetCoin());
    }

    [Fact]
    public void TapsDoNothingWhilePaused()
    {
        Start();
        SetBoard(CasualGameManager.instance, "RRB", "GYB");
        scene.Do("casual");
        Assert.Contains("PauseMenu: Continue Replay Home", scene.Do("pause"));
        // While paused, a tap on the RR pair leaves the board as it was.
        Assert.Equal(Board(10, "RRB", "GYB"), Rows(scene.Do("tap 0 0")));
        Assert.DoesNotContain("PauseMenu", scene.Do("continue"));
        // After continue the same tap clears the pair, and G and Y fall into row 0.
        Assert.Equal(Board(10, "GYB", "..B"), Rows(scene.Do("tap 0 0")));
    }

    [Fact]
    public void ReplayStartsANewBoardFromScoreZeroAndCasualLevelOne()
    {
        Start();
        // Level, score and board are moved off their defaults so the replay has something to
        // reset.
        SetLevel(3);
        CasualGameManager.instance.score = 500;
        SetBoard(CasualGameManager.instance, "RRB");
        scene.Do("casual");
        scene.Do("pause");
        string screen = scene.Do("replay");
        Assert.Contains("Level=1 Target=1000 Coins=0 Score=0 ", screen);
        Assert.DoesNotContain("PauseMenu", screen);
        Assert.All(Rows(screen), row => Assert.Matches("^[BGPRY]{10}$", row));
        // The new board is saved as shown.
        Assert.Equal(Rows(screen), Saved(CasualGameManager.instance));
        Transform tiles = BackPool.Pool.transform;
        // A 10 by 10 board takes 100 back tiles, and exactly that many are active after the
        // replay.
        Assert.Equal(100, Enumerable.Range(0, tiles.childCount).Count(i => tiles.GetChild(i).gameObject.activeSelf));
    }

    [Fact]
    public void HomeTakesTheBoardOffTheScreenAndTheModeResumesIt()
    {
        Start();
        SetBoard(CasualGameManager.instance, "RRBB", "GYPG");
        scene.Do("casual");
        // After this tap the board is GYBB over ..PG, so row 0, column 2 holds a B.
        string played = scene.Do("tap 0 0");
        scene.Do("pause");
        string home = scene.Do("home");
        Assert.StartsWith("----\nStartMenu:", home);
        Assert.DoesNotContain("Board:", home);
        // At home the same cell gives no box, as the board is off the screen.
        Assert.Equal("No box at row 0, column 2.", scene.Press("tap 0 2"));
        // Choosing casual again shows the screen exactly as it was left.
        Assert.Equal(played, scene.Do("casual"));
    }

    [Fact]
    public void QuittingAndStartingAgainResumesEveryMode()
    {
        Start();
        SetCoins(25);
        SetLevel(2);
        SetBoard(CasualGameManager.instance, "RRBB", "GYPG");
        SetBoard(ClassicGameManager.instance, "RRBB", "GYPG");
        // The survival board has stones 3 and 2 under an RR pair in row 1, which is why survival
        // is tapped at row 1.
        SetBoard(SurvivalGameManager.instance, "32BB", "RRPG");
        string[] modes = { "casual", "classic", "survival" };
        string[] played = new string[3];
        for (int i = 0; i < 3; i++)
        {
            scene.Do(modes[i]);
            played[i] = scene.Do(i < 2 ? "tap 0 0" : "tap 1 0");
            scene.Do("pause");
            scene.Do("home");
        }
        // Level 2 targets 2800; the pair scores 20 and the 25 coins set above are kept.
        Assert.Contains("Level=2 Target=2800 Coins=25 Score=20 ", played[0]);
        // Each stone under the cleared pair loses one, 3 to 2 and 2 to 1; with BB still a group,
        // no new wave shows.
        Assert.Equal(Board(14, "21BB", "..PG"), Rows(played[2]));
        for (int i = 0; i < 3; i++)
        {
            // Each start builds a new scene from the save file, and every mode must show exactly
            // the screen it was left at.
            Start();
            Assert.Equal(played[i], scene.Do(modes[i]));
        }
    }
}
