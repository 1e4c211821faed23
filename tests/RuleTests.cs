/*
 * Checks the scoring and board rules one at a time: which boxes form a group, how emptied columns
 * close or refill, when a board ends, the end bonus, stones and the recolouring items. Each test
 * lays out a small board with SetBoard, taps one cell and compares the settled screen, the counts
 * and the save.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void GroupFollowsSidesNotCornersAndFiveOrMoreShowTheComboImage()
    {
        Start();
        // Tapping (0,0) takes R at (0,0), (0,1), (1,1), (2,1) and (2,0); the R at (3,2) meets
        // (2,1) only at a corner and stays.
        SetBoard(CasualGameManager.instance, "RRBG", "BRBG", "RRGB", "GBRB");
        scene.Do("casual");
        scene.Press("tap 0 0");
        // Five boxes raise the Combo image during the clear and play Combo2.
        Assert.Contains("IngameMenu: Pause Combo\n", scene.Print());
        Assert.Contains("Combo2", Sounds());
        string screen = scene.Do("");
        // Five boxes score 125, that is 5 times 5 squared.
        Assert.Contains(" Score=125 ", screen);
        Assert.Equal(Board(10, "BBBG", "G.BG", "..GB", "..RB"), Rows(screen));
        // The Combo image is gone once the clear has settled.
        Assert.DoesNotContain("Combo", screen);
    }

    [Fact]
    public void CasualAndSurvivalCloseEmptyColumnsLeftwardsAndClassicRefillsThem()
    {
        Start();
        // Each mode gets one row whose RR pair empties columns 0 and 1 when tapped.
        SetBoard(CasualGameManager.instance, "RRBBGYGYGY");
        SetBoard(SurvivalGameManager.instance, "RRBBGYGYGYGYGY");
        SetBoard(ClassicGameManager.instance, "RRBBGYGYGYGYGY");
        scene.Do("casual");
        // Casual and survival shift the remaining columns left into the gap.
        Assert.Equal(Board(10, "BBGYGYGY"), Rows(scene.Do("tap 0 0")));
        scene.Do("pause");
        scene.Do("home");
        scene.Do("survival");
        Assert.Equal(Board(14, "BBGYGYGYGYGY"), Rows(scene.Do("tap 0 0")));
        scene.Do("pause");
        scene.Do("home");
        scene.Do("classic");
        // Classic instead fills the two emptied columns to full height, while the other twelve
        // columns keep the remaining boxes in order, one each.
        List<string> rows = Rows(scene.Do("tap 0 0"));
        string[] columns = Enumerable.Range(0, 14).Select(j => string.Concat(rows.Select(row => row[j]))).ToArray();
        Assert.All(columns.Take(2), column => Assert.Matches("^[BGPRY]{14}$", column));
        Assert.Equal("BBGYGYGYGYGY", string.Concat(columns.Skip(2).Select(column => column.TrimEnd('.'))));
    }

    [Fact]
    public void BoardGoesOnWhileAPairIsLeftOnItsEdge()
    {
        Start();
        // Clearing the RR pair lets G fall into row 0 and leaves the B pair standing in column 0.
        SetBoard(CasualGameManager.instance, "BRR", "BG");
        scene.Do("casual");
        string screen = scene.Do("tap 0 1");
        Assert.DoesNotContain("LostMenu", screen);
        Assert.Equal(Board(10, "BG", "B"), Rows(screen));
    }

    [Fact]
    public void ClassicClearsEveryLeftoverWithTheBonusNeverBelowZeroThenSavesTheNewBest()
    {
        Start();
        // A 14 by 14 checkerboard of B and G has no group; only the RR pair put at the start of
        // the top row does.
        string[] board = Enumerable.Range(0, 14).Select(i => string.Concat(Enumerable.Range(0, 14).Select(j => "BG"[(i + j) % 2]))).ToArray();
        board[13] = "RR" + board[13].Substring(2);
        SetBoard(ClassicGameManager.instance, board);
        scene.Do("classic");
        // Clearing that pair leaves 194 boxes with no group, and the game ends.
        string screen = scene.Do("tap 13 0");
        // A bonus of 2000 less 20 times 194 squared would be far below zero, so none is added; the
        // score stays 20 and becomes the new best.
        Assert.Contains("GameOverMenu: Mode=Classic Score=20 Best=0 NewBest Replay Home\n", screen);
        // Classic clears every leftover box at the end.
        Assert.Equal(Board(14), Rows(screen));
        Assert.Equal(20, ClassicGameManager.instance.GetBest());
    }

    [Fact]
    public void CasualBelowTargetCountsTheBonusShowsAnAdThenEndsAtLevelOne()
    {
        Start();
        // Level 2 targets 2800 and the saved best is 2000.
        SetLevel(2);
        CasualGameManager.instance.best = 2000;
        CasualGameManager.instance.SetBest();
        SetBoard(CasualGameManager.instance, "BGB", "RR");
        scene.Do("casual");
        scene.Press("tap 1 0");
        Run(2);
        // Three leftovers give a bonus of 2000 less 20 times 9, which is 1820, with 3 coins shown
        // as won.
        Assert.Contains("LostMenu: Bonus=1820 CoinsWon=3 CoinIcon\n", scene.Print());
        string screen = scene.Do("");
        // The 1840 total is below the target: an interstitial ad comes first, the game ends at
        // level 1, the best of 2000 stands and no coins are paid.
        Assert.StartsWith("Ads: interstitial shown and closed\n", screen);
        Assert.Contains("GameOverMenu: Mode=Casual Score=1840 Best=2000 Replay Home\n", screen);
        Assert.Equal(1, CasualGameManager.instance.GetLevel());
        Assert.Equal(2000, CasualGameManager.instance.GetBest());
        Assert.Equal(0, GameManager.GetCoin());
    }

    [Fact]
    public void StoneLosesOnePerBreakBesideItAndOpensAtZero()
    {
        Start();
        // Stones 1 and 3 start row 0, and the R group of four is (1,0), (1,1), (1,2) and (0,2).
        SetBoard(SurvivalGameManager.instance, "13RG", "RRRG");
        scene.Do("survival");
        string screen = scene.Do("tap 1 0");
        // Four boxes score 80.
        Assert.Contains("Score=80 ", screen);
        // Stone 1 drops to zero and is cleared; stone 3 touches two cleared boxes yet drops only
        // to 2; emptied columns 0 and 2 then close leftwards.
        Assert.Equal(Board(14, "2G", ".G"), Rows(screen));
    }

    [Fact]
    public void SurvivalEndsWhenTheNewWaveHasNoGroup()
    {
        // Twelve rows of stones 2 under two top rows whose only boxes are an R pair in column 0.
        string[] stones = Enumerable.Repeat(new string('2', 14), 12).Concat(Enumerable.Repeat("R" + new string('2', 13), 2)).ToArray();
        string screen = "";
        // The test starts over, up to 30 times, until a tap ends the game, since the game is
        // expected to end only when the new wave has no group.
        for (int tries = 0; tries < 30 && !screen.Contains("GameOverMenu"); tries++)
        {
            Start();
            SetBoard(SurvivalGameManager.instance, stones);
            SurvivalGameManager.instance.score = 0;
            scene.Do("survival");
            screen = scene.Do("tap 12 0");
        }
        Assert.Contains("GameOverMenu: Mode=Survival Score=20 Best=0 NewBest Replay Home\n", screen);
        // The stones in rows 0 to 10 have each gone up from 2 to 3.
        Assert.All(Rows(screen).Take(11), row => Assert.Equal(new string('3', 14), row));
        // In rows 12 and 13, column 1, beside the cleared pair, still shows 2.
        Assert.Equal("22", string.Concat(Rows(screen).Skip(12).Select(row => row[1])));
        // The saved board has an empty cell where the screen still shows a stone.
        Assert.Equal(BoxColor.Space, SurvivalGameManager.instance.GetMap()[0][0]);
    }

    [Fact]
    public void ChangeItemsRecolourToTheBiggestGroupAndTooFewCoinsOnlyDropTheItem()
    {
        Start();
        SetCoins(100);
        SetBoard(CasualGameManager.instance, "RGRBGBGPRY", "BRBGBGBPGB");
        // The prices are Break 40, Change1 20 and Change9 60.
        Assert.Contains("Items: Break=40 Change1=20 Change9=60\n", scene.Do("casual"));
        scene.Do("item 1");
        // Change1 turns the G at (0,1) to R, the colour of all three of its neighbours, for 20 of
        // the 100 coins.
        Assert.Contains("Coins=80 ", scene.Do("tap 0 1"));
        Assert.Equal(Board(10, "RRRBGBGPRY", "BRBGBGBPGB"), Saved(CasualGameManager.instance));
        scene.Do("item 2");
        // Change9 at (1,9) recolours the square around it, cut at the board's edge, to P, matching
        // the pair in column 7, for 60 more coins.
        string screen = scene.Do("tap 1 9");
        Assert.Contains("Coins=20 ", screen);
        Assert.Equal(Board(10, "RRRBGBGPPP", "BRBGBGBPPP"), Rows(screen));
        scene.Do("item 0");
        // Break costs 40 but only 20 coins remain, so the tap changes nothing, scores nothing and
        // drops the item.
        string refused = scene.Do("tap 0 0");
        Assert.Contains("Coins=20 Score=0 ", refused);
        Assert.Equal(Rows(screen), Rows(refused));
        Assert.DoesNotContain("Item chosen", refused);
    }
}
