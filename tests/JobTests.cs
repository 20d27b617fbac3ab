// One test a job of the game, each played through scene Main as the start builds it.
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test starts the built player through a Launcher, whose using block deletes its data folder
/// at the end, and checks what the script's dumps and events print. In these checks (0.85, -1.80)
/// is the stock card on offer, (-0.85, -1.80) is the waste, y 0.70 is the pyramid's seven-card
/// bottom row and (0.00, 6.40) is its top card.
/// </summary>
public class JobTests {
    /// <summary>
    /// Saved prefs for a launch that is not fresh: game_mode 3 deals with RecyclesLeft 2, so the
    /// stock can be gone through three times; RuleTests uses it too.
    /// </summary>
    internal const string ThreeRuns = "{\"ints\":{\"game_mode\":3}}";

    [Fact]
    public void LaunchDealsPresetZeroAndGivesTheDailyRewardOnceADay() {
        using (Launcher player = new Launcher()) {
            // On a fresh launch preset deal 0 is dealt and the daily reward dialog opens, then the
            // first reward card is flipped and shown.
            Session first = player.Launch(true, "wait 3", "dump Board", "dump DialogManager",
                "click DrawRewardCard/Card1/Back", "wait 6", "dump DrawRewardCard/Card1");
            string board = first.After("dump Board");
            Assert.Contains("PokerCard(Clone) (0.00, 6.40) sprite=KS", board);
            // The row lists the y 0.70 cards left to right, 1.50 apart, so JS sits at x -4.50 and
            // AS at 4.50.
            Assert.Equal("JS 10C 5C JC 2C 3C AS", Session.Row(board, "0.70"));
            Assert.Contains("PokerCard(Clone) (0.85, -1.80) sprite=KC", board);
            Assert.Contains("DialogDailyReward(Clone)", first.After("dump DialogManager"));

            // The amount is read from the coin change event rather than fixed, so any reward
            // amount passes.
            string coins = Regex.Match(first.After("click DrawRewardCard/Card1/Back"), @"solitaire_coin_change obj=(\d+)").Groups[1].Value;
            // The total equals the reward, so a fresh player starts at 0 coins; the trailing space
            // keeps a reward of 50 from matching a total of 500.
            Assert.Contains("solitaire_coin_total obj=" + coins + " ", first.Text);
            Assert.Contains("Text (0.00, 200.00) \"+" + coins + "\"", first.After("dump DrawRewardCard/Card1"));

            // This launch uses the same folder, is not fresh and falls on the same day, so no
            // daily reward comes, and the stock card is 6D instead of preset 0's KC.
            Session second = player.Launch(false, "wait 3", "dump Board");
            Assert.DoesNotContain("DialogDailyReward", second.Text);
            Assert.Contains("PokerCard(Clone) (0.85, -1.80) sprite=6D", second.After("dump Board"));
        }
    }

    [Fact]
    public void FreeCardsPairToThirteenAndKingsGoAlone() {
        using (Launcher player = new Launcher()) {
            // KC is a king and goes alone; JS onto 2C makes 11 + 2 = 13; tapping 3C pairs it with
            // its free partner 10C; 5C onto JC makes 16 and is refused.
            Session run = player.Launch(true, Play.TakeReward, "tap sprite:KC", "wait 2", "dump UI",
                "drag sprite:JS sprite:2C", "wait 2", "dump UI", "tap sprite:3C", "wait 2",
                "drag sprite:5C sprite:JC", "wait 1", "dump Board");
            // Each accepted move adds 50 points and one move: 50 and 1 after the king, then 100
            // and 2 after JS-2C.
            Assert.Contains("\"SCORE: 50\"", run.After("dump UI"));
            Assert.Contains("\"MOVE: 1\"", run.After("dump UI"));
            Assert.Contains("\"SCORE: 100\"", run.After("dump UI", 1));
            Assert.Contains("\"MOVE: 2\"", run.After("dump UI", 1));
            // A wrong sum prints ErrorWrongSum, and both cards stay where they were dealt.
            Assert.Contains("ErrorWrongSum", run.After("drag sprite:5C sprite:JC"));
            string board = run.After("dump Board");
            Assert.Equal("5C JC AS", Session.Row(board, "0.70"));
            Assert.Contains("PokerCard(Clone) (-1.50, 0.70) sprite=5C", board);
            Assert.Contains("PokerCard(Clone) (0.00, 0.70) sprite=JC", board);
            Assert.Contains("PokerCard(Clone) (0.85, -1.80) sprite=8H", board);
            Assert.DoesNotContain("sprite=KC", board);
        }
    }

    [Fact]
    public void DrawMovesTheStockToTheWasteAndRecyclesWhileTheModeAllows() {
        using (Launcher player = new Launcher()) {
            // One draw puts KC on the waste and offers 8H; 23 more draws, 0.6 s apart, go through
            // the 24-card stock, and with RecyclesLeft 0 no recycle follows.
            Session oneRun = player.Launch(true, Play.TakeReward, "dump RecyclesLeft", "click ButtonDraw", "wait 1",
                "dump Board", Play.Repeat("click ButtonDraw\nwait 0.6", 23), "dump Board", "dump ButtonDraw");
            Assert.Contains("\"0\"", oneRun.After("dump RecyclesLeft"));
            Assert.Contains("PokerCard(Clone) (-0.85, -1.80) sprite=KC", oneRun.After("dump Board"));
            Assert.Contains("PokerCard(Clone) (0.85, -1.80) sprite=8H", oneRun.After("dump Board"));
            // Once the cardbase sprites are set aside, no card is left at the stock place.
            Assert.DoesNotContain("(0.85, -1.80) sprite=", oneRun.After("dump Board", 1).Replace("sprite=cardbase", ""));
            Assert.Contains("[button disabled]", oneRun.After("dump ButtonDraw"));
        }
        using (Launcher player = new Launcher()) {
            player.SavePrefs(ThreeRuns);
            // 24 draws empty the stock; the 25th click recycles the waste, taking RecyclesLeft
            // from 2 to 1, and wait 3 lets the cards land.
            Session threeRuns = player.Launch(false, Play.TakeReward, "dump RecyclesLeft",
                Play.Repeat("click ButtonDraw\nwait 0.6", 24), "click ButtonDraw", "wait 3", "dump Board");
            Assert.Contains("\"2\"", threeRuns.After("dump RecyclesLeft"));
            string board = threeRuns.After("dump Board");
            Assert.Contains("RecyclesLeft (0.85, -3.05) \"1\"", board);
            // All 24 cards are back at the stock place with JH on top, the same first stock card
            // that the undo test sees in this deal.
            Assert.Equal(24, Regex.Matches(board, @"PokerCard\(Clone\) \(0\.85, -1\.80\)").Count);
            Assert.Contains("PokerCard(Clone) (0.85, -1.80) sprite=JH", board);
        }
    }

    [Fact]
    public void UndoTakesBackAPairADrawAndARecycle() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs(ThreeRuns);
            // Three undos are each checked by a dump: one of a JC-2C pair, one of a single draw,
            // and one of the recycle that follows 24 draws.
            Session run = player.Launch(false, Play.TakeReward,
                "drag sprite:JC sprite:2C", "wait 2", "click ButtonUndo", "wait 2", "dump Board", "dump UI",
                "click ButtonDraw", "wait 1", "click ButtonUndo", "wait 1", "dump Board",
                Play.Repeat("click ButtonDraw\nwait 0.6", 24), "click ButtonDraw", "wait 3", "click ButtonUndo", "wait 3", "dump Board");
            // Undoing the pair puts JC and 2C back in the three-run deal's bottom row, and score
            // and move count go back to 0.
            Assert.Equal("8H 6D KS KC 2C 5C JC", Session.Row(run.After("dump Board"), "0.70"));
            Assert.Contains("\"SCORE: 0\"", run.After("dump UI"));
            Assert.Contains("\"MOVE: 0\"", run.After("dump UI"));

            string drawUndone = run.After("dump Board", 1);
            Assert.Contains("PokerCard(Clone) (0.85, -1.80) sprite=JH", drawUndone);
            Assert.DoesNotContain("(-0.85, -1.80) sprite=", drawUndone.Replace("sprite=cardbase", ""));

            string recycleUndone = run.After("dump Board", 2);
            // Undoing the recycle takes RecyclesLeft back from 1 to 2 and puts all 24 cards on the
            // waste again.
            Assert.Contains("RecyclesLeft (0.85, -3.05) \"2\"", recycleUndone);
            Assert.Equal(24, Regex.Matches(recycleUndone, @"PokerCard\(Clone\) \(-0\.85, -1\.80\)").Count);
        }
    }

    [Fact]
    public void HintShowsAMoveAndComesByItselfAfterTenIdleSeconds() {
        using (Launcher player = new Launcher()) {
            // After the king and the JS-2C pair the script idles 9 s and then 1.5 s more, so the
            // automatic hint must come between those two marks.
            Session run = player.Launch(true, Play.TakeReward, "click ButtonHint", "wait 3",
                "tap sprite:KC", "wait 2", "drag sprite:JS sprite:2C", "wait 9", "wait 1.5");
            // Asked for at once, the hint shows a copy of KC with a glow frame at the stock place.
            Assert.Contains("+ Board/New Game Object (0.85, -1.80) sprite=KC", run.After("click ButtonHint"));
            Assert.Contains("FrameTouchCardGlow(Clone) (0.85, -1.80) sprite=frame_glow", run.After("click ButtonHint"));
            Assert.DoesNotContain("New Game Object", run.After("wait 9"));
            // 3C flies to its partner 10C.
            Assert.Contains("+ Board/New Game Object (-3.00, 0.70) sprite=3C", run.After("wait 1.5"));
        }
    }

    [Fact]
    public void AWonGameCelebratesShowsTheResultAndDealsTheNextGame() {
        using (Launcher player = new Launcher()) {
            // The skip comes 3 s after the last pair, once the top row's clear bonus (2.4 s) is counted.
            Session run = player.Launch(true, Play.TakeReward, Play.Moves(Play.ToLastStockCard + " " + Play.ToWin),
                "wait 1", "dump Board", "dump UI", "click ButtonSkipCelebrate", "dump DialogGameResult(Clone)",
                "click ButtonGetReward", "wait 1", "click ButtonChest", "wait 4",
                "click PanelDrawReward/DrawRewardCard/Card2/Back", "wait 6", "click ButtonNewGame", "wait 6", "dump Board");
            Assert.DoesNotContain("PokerCard", run.After("dump Board"));
            // This UI dump, taken after the win, supplies the move count, time and score that the
            // result dialog is checked against.
            string ui = run.After("dump UI");
            Assert.Contains("ButtonSkipCelebrate (0.00, -6.60) [button]", ui);

            string result = run.After("dump DialogGameResult(Clone)");
            Assert.Contains("TextMove (0.00, 0.00) \"" + Regex.Match(ui, "MOVE: (\\d+)").Groups[1].Value + "\"", result);
            Assert.Contains("TextTime (0.00, 0.00) \"" + Regex.Match(ui, "Time \\([^)]*\\) \"([\\d:]+)\"").Groups[1].Value + "\"", result);
            string score = Regex.Match(result, "TextScore \\([^)]*\\) \"(\\d+)\"").Groups[1].Value;
            // The final score is above the in-game score, and on a first win it is also the best
            // score and a NewRecord.
            Assert.True(int.Parse(score) > int.Parse(Regex.Match(ui, "SCORE: (\\d+)").Groups[1].Value));
            Assert.Contains("TextBestScore (0.00, 0.00) \"" + score + "\"", result);
            Assert.Contains("NewRecord", result);
            Assert.Single(Regex.Matches(run.Text, "solitaire_game_win obj="));

            // After the reward chest and the second reward card, New Game deals a board with 2H on
            // top and 6D offered.
            string next = run.After("dump Board", 1);
            Assert.Contains("PokerCard(Clone) (0.00, 6.40) sprite=2H", next);
            Assert.Contains("PokerCard(Clone) (0.85, -1.80) sprite=6D", next);
            Assert.DoesNotContain("[exception]", run.Text);
        }
    }

    [Fact]
    public void BackKeyAsksBeforeQuitting() {
        using (Launcher player = new Launcher()) {
            // Button2 (PLAY MORE) only closes the dialog; a second escape brings the question
            // back, and Button1 (QUIT) ends the run.
            Session run = player.Launch(true, Play.TakeReward, "key escape", "wait 1", "dump DialogManager",
                "click DialogTwoButtons(Clone)/Button2", "wait 1", "dump DialogManager",
                "key escape", "wait 1", "click DialogTwoButtons(Clone)/Button1", "wait 1", "dump Board");
            string asked = run.After("dump DialogManager");
            Assert.Contains("Message (0.00, 0.00) \"DO YOU REALLY WANT TO QUIT?\"", asked);
            Assert.Contains("\"QUIT\"", asked);
            Assert.Contains("\"PLAY MORE\"", asked);
            Assert.DoesNotContain("DialogTwoButtons", run.After("dump DialogManager", 1));
            // QUIT ends the run: the commands after it are not played.
            Assert.EndsWith("(the game quit)\n", run.After("click DialogTwoButtons(Clone)/Button1"));
        }
    }
}
