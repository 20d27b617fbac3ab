// The rules and branches the jobs rest on, where they take a path the job tests do not.
using System;
using Xunit;

/// <summary>
/// Each test starts from a deal another file also uses, either preset 0 after a fresh launch or the
/// game_mode 3 deal from JobTests.ThreeRuns, and steers it into a branch the job tests skip.
/// </summary>
public class RuleTests {
    [Fact]
    public void OnlyUncoveredCardsMoveOrTakeAPartner() {
        using (Launcher player = new Launcher()) {
            // A pyramid card is covered by the two cards below it, 0.75 to each side: 6H at x
            // -3.75 in row 1.65 sits on JS at -4.50 and 10C at -3.00, and 2S at -0.75 sits on 5C
            // and JC.
            Session run = player.Launch(true, Play.TakeReward,
                "tap sprite:5C", "wait 1",                      // free, but no free 8: it shakes and stays
                "drag sprite:JS sprite:2C", "wait 2",
                "drag sprite:6H 0,-4", "wait 1",                 // JS gone, 10C still covers it
                "drag sprite:JC sprite:2S", "wait 2",            // adds to 13, but 2S is covered
                "dump Board", "dump UI");
            Assert.Contains("drag end 0", run.After("drag sprite:6H 0,-4"));
            // JC and 2S add up to 13, but because 2S is covered the pair is refused with
            // ErrorNotMovable.
            Assert.Contains("ErrorNotMovable", run.After("drag sprite:JC sprite:2S"));
            string board = run.After("dump Board");
            Assert.Contains("PokerCard(Clone) (-1.50, 0.70) sprite=5C", board);
            Assert.Contains("PokerCard(Clone) (-3.75, 1.65) sprite=6H", board);
            Assert.Contains("PokerCard(Clone) (0.00, 0.70) sprite=JC", board);
            Assert.Contains("PokerCard(Clone) (-0.75, 1.65) sprite=2S", board);
            // Only the JS-2C pair counts as a move; the shaken tap and the refused drags add none.
            Assert.Contains("\"MOVE: 1\"", run.After("dump UI"));
        }
    }

    [Fact]
    public void UndoOfAPairThatTookTheLastStockCardGivesDrawBack() {
        using (Launcher player = new Launcher()) {
            // The last move of ToLastStockCard, 10H-3D, takes the last stock card; its undo and a
            // draw follow.
            Session run = player.Launch(true, Play.TakeReward, Play.Moves(Play.ToLastStockCard), "dump UI",
                "click ButtonUndo", "wait 2", "dump Board", "dump UI", "click ButtonDraw", "wait 1", "dump Board");
            // With the stock empty, Draw is disabled and the Refill button is shown.
            Assert.Contains("ButtonDraw (2.90, -1.80) [button disabled]", run.After("dump UI"));
            Assert.Contains("ButtonRefill", run.After("dump UI"));

            // The undo puts 10H back as the stock card and 3D back on the waste.
            Assert.Contains("PokerCard(Clone) (0.85, -1.80) sprite=10H", run.After("dump Board"));
            Assert.Contains("PokerCard(Clone) (-0.85, -1.80) sprite=3D", run.After("dump Board"));
            // Draw is enabled again and Refill is gone; the following draw moves 10H to the waste.
            Assert.Contains("ButtonDraw (2.90, -1.80) [button]", run.After("dump UI", 1));
            Assert.DoesNotContain("ButtonRefill", run.After("dump UI", 1));
            Assert.Contains("PokerCard(Clone) (-0.85, -1.80) sprite=10H", run.After("dump Board", 1));
        }
    }

    [Fact]
    public void ARefillOrARecycleOfAnEmptyWasteLeavesThePlayGoingOn() {
        using (Launcher player = new Launcher()) {
            // Preset deal 0 cleared but for KS, with the stock and the waste empty.
            Session run = player.Launch(true, Play.TakeReward, Play.Moves(Play.ToLastStockCard + " 9S-4S 5S-8D 7S-6D 4D-9C 3S-10S"),
                "click ButtonRefill", "wait 1", "click DialogUseRefill(Clone)/Ok", "wait 4", "tap sprite:KS", "wait 3");
            // A Refill confirmed on an empty stock and waste still leaves KS playable: tapping it
            // removes the top card.
            Assert.Contains("- Board/PokerCard(Clone) (0.00, 6.40) sprite=KS", run.After("wait 3", -1));
        }
        using (Launcher player = new Launcher()) {
            // The first three-run deal (preset 3) with one recycle used and the stock and the waste emptied.
            player.SavePrefs(JobTests.ThreeRuns);
            Session run = player.Launch(false, Play.TakeReward, Play.Moves("KC KS 2C-JH 6D-7H 8H-5C 7D-6S 7S-6H D 10D-3C D 8D-5S D D D "
                + "QS-AS JC-2H D D D D 9D-4D 8C-5D JD-2S 3S-10S D QC-AD D D D 2D-JS D D D D AH-QH D D 5H-8S 7C-6C 4H-9S 10C-3H 4C-9H 9C-4S"),
                "click ButtonDraw", "wait 1", "dump RecyclesLeft", "click ButtonUndo", "wait 1", "dump RecyclesLeft",
                "click ButtonUndo", "wait 2", "dump Board");
            // With the stock and the waste empty, one more Draw click still spends a recycle, so
            // RecyclesLeft drops from 1 to 0, and its undo gives it back.
            Assert.Contains("\"0\"", run.After("dump RecyclesLeft"));
            Assert.Contains("\"1\"", run.After("dump RecyclesLeft", 1));
            // The second undo takes back the last pair: the recycle recorded no draw.
            Assert.Contains("PokerCard(Clone) (-0.75, 3.55) sprite=9C", run.After("dump Board", -1));
            // Undoing the pair puts 9C back in the pyramid's row 3.55 and 4S back on the waste.
            Assert.Contains("PokerCard(Clone) (-0.85, -1.80) sprite=4S", run.After("dump Board", -1));
        }
    }

    [Fact]
    public void SkippingTheCelebrationBeforeTheLastRowBonusFinishesTheGameOnce() {
        using (Launcher player = new Launcher()) {
            // Moves() leaves 2 s after the last pair: the top row's clear bonus (2.4 s) is still pending.
            Session run = player.Launch(true, Play.TakeReward, Play.Moves(Play.ToLastStockCard + " " + Play.ToWin),
                "click ButtonSkipCelebrate", "wait 3", "dump DialogGameResult(Clone)");
            Assert.DoesNotContain("[exception]", run.Text);
            // Skipping early still gives a single game win event and a result dialog with the move
            // count.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Text, "solitaire_game_win obj="));
            Assert.Contains("TextMove", run.After("dump DialogGameResult(Clone)"));
        }
    }

    [Fact]
    public void TheDailyRewardComesBackOnALaunchAfterADayAway() {
        using (Launcher player = new Launcher()) {
            // Two days in Unix seconds is 2 × 24 × 3600 = 172800 seconds before now.
            long daysAgo = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2 * 24 * 3600;
            // A saved log_t that old makes a launch that is not fresh open the daily reward again.
            player.SavePrefs("{\"ints\":{\"log_t\":" + daysAgo + "}}");
            Session run = player.Launch(false, "wait 3", "dump DialogManager");
            Assert.Contains("DialogDailyReward(Clone)", run.After("dump DialogManager"));
        }
    }

    [Fact]
    public void BackKeyClosesACancellableDialogInsteadOfAskingToQuit() {
        using (Launcher player = new Launcher()) {
            Session run = player.Launch(true, "wait 3", "key escape", "wait 1", "dump DialogManager",
                "click DrawRewardCard/Card1/Back", "wait 6", "click DrawRewardCard/Button", "wait 1",
                "click ButtonGame", "wait 1", "key escape", "wait 1", "dump DialogManager");
            // The daily reward cannot be cancelled: it stays, and nothing asks to quit.
            Assert.Contains("DialogDailyReward(Clone)", run.After("dump DialogManager"));
            Assert.DoesNotContain("DialogTwoButtons", run.After("dump DialogManager"));
            // The game menu opens once the reward is taken; escape then closes it without asking
            // to quit.
            Assert.Contains("DialogGameMenu(Clone)", run.After("click ButtonGame"));
            Assert.DoesNotContain("DialogGameMenu", run.After("dump DialogManager", 1));
            Assert.DoesNotContain("DialogTwoButtons", run.After("dump DialogManager", 1));
        }
    }
}
