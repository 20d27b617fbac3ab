// Dead ends, refill and the wild card, each played through scene Main as the start builds it.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class DeadEndTests {
    /// <summary>
    /// The 0.6 second wait lets each draw finish before the next command.
    /// </summary>
    const string Draw = "click ButtonDraw\nwait 0.6";

    /// <summary>
    /// Preset deal 0 played to a dead end: two pairs, the stock drawn through with one pair on the way, so
    /// that 6H 5C JC AS stay free with 10H on the waste and no recycle left.
    /// </summary>
    static readonly string ToDeadEnd = Play.Moves("JS-2C 10C-3C D D D D D 3H-10D") + "\n" + Play.Repeat(Draw, 19) + "\nwait 1";

    /// <summary>
    /// Counts regex matches in a block of the log.
    /// </summary>
    static int Count(string text, string pattern) {
        return Regex.Matches(text, pattern).Count;
    }

    [Fact]
    public void TheWildCardButtonArmsAStickThenAVideoAndCancelResumesTheAutoHint() {
        using (Launcher player = new Launcher()) {
            Session run = player.Launch(true, Play.TakeReward, "click ButtonMagicStick", "wait 12",
                "click DialogUseMagic(Clone)/Cancel", "wait 10.5",
                "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Ok", "wait 0.5", "tap sprite:5C", "wait 3",
                "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Video", "wait 1", "tap sprite:JS", "wait 3",
                "dump Board", "dump ButtonMagicStick");
            // The first offer counts one wild card.
            string offer = run.After("click ButtonMagicStick");
            Assert.Contains("\"USE WILD CARD TO CLEAR ANY UNCOVERED CARD. USE IT NOW?\"", offer);
            Assert.Contains("DialogUseMagic(Clone)/Count (0.00, 0.00) \"1\"", offer);
            // While the dialog stays open for 12 seconds no auto hint is added; after Cancel one
            // appears within 10.5 seconds.
            Assert.DoesNotContain("New Game Object", run.After("wait 12"));
            Assert.Contains("+ Board/New Game Object", run.After("wait 10.5"));

            string armed = run.After("click DialogUseMagic(Clone)/Ok");
            Assert.Contains("+ Board/Mask (0.00, 0.00) sprite=mask", armed);
            // While the stick is armed, all seven bottom-row cards at y 0.70 glow.
            Assert.Equal(7, Count(armed, @"HintWildCard\(Clone\) \([-\d.]+, 0\.70\) sprite=wild_card_glow"));

            // The third press, once the stick is used, offers a video instead.
            Assert.Contains("\"WATCH A SHORT VIDEO TO GET A FREE WILD CARD.\"", run.After("click ButtonMagicStick", 2));
            string video = run.After("click DialogUseMagic(Clone)/Video");
            Assert.Contains("[host] rewarded video played", video);
            Assert.Contains("+ Board/Mask (0.00, 0.00) sprite=mask", video);
            // 5C and JS are gone from the starting row JS 10C 5C JC 2C 3C AS.
            Assert.Equal("10C JC 2C 3C AS", Session.Row(run.After("dump Board"), "0.70"));
            Assert.Contains("[button disabled]", run.After("dump ButtonMagicStick"));
        }
    }

    [Fact]
    public void ADeadEndReachedByPlayOffersTheStickTheVideoTheRefillAndThenNewGameOrReplay() {
        using (Launcher player = new Launcher()) {
            // Three hints at the dead end: the stick, then the video, then the refill; after
            // drawing through the refilled stock, a fourth hint offers new game or replay.
            Session run = player.Launch(true, Play.TakeReward, ToDeadEnd,
                "click ButtonHint", "wait 1", "click DialogUseMagic(Clone)/Ok", "wait 0.5", "tap sprite:AS", "wait 3",
                "click ButtonHint", "wait 1", "click DialogUseMagic(Clone)/Video", "wait 1", "tap sprite:5D", "wait 3",
                "click ButtonHint", "wait 1", "click DialogUseRefill(Clone)/Ok", "wait 4", "dump Board",
                Play.Repeat(Draw, 23), "click ButtonHint", "wait 1", "click DialogTwoButtons(Clone)/Button2", "wait 4", "dump Board");
            Assert.Contains("\"NO USEFUL MOVE DETECTED. DO YOU WANT TO USE THE WILD CARD?\"", run.After("click ButtonHint"));
            // The four glows are the free cards 6H, 5C, JC and AS.
            Assert.Equal(4, Count(run.After("click DialogUseMagic(Clone)/Ok"), "sprite=wild_card_glow"));

            Assert.Contains("\"NO USEFUL MOVE DETECTED. WATCH A SHORT VIDEO TO GET A FREE WILD CARD.\"", run.After("click ButtonHint", 1));
            string video = run.After("click DialogUseMagic(Clone)/Video");
            Assert.Contains("+ Board/PokerCard(Clone)/HintWildCard(Clone) (3.75, 1.65) sprite=wild_card_glow", video);
            Assert.Contains("+ UI/ButtonMagicStick (3.90, -5.60) [button disabled]", video);

            string refill = run.After("click ButtonHint", 2);
            Assert.Contains("DialogUseRefill(Clone)/Message (0.00, 0.00) \"NO USEFUL MOVE DETECTED. DO YOU WANT TO REFILL THE STOCKPILE?\"", refill);
            Assert.Contains("DialogUseRefill(Clone)/Ok (0.00, 0.00) [button]", refill);
            string board = run.After("dump Board");
            // After the refill, 23 cards sit on the stock spot and none on the waste spot.
            Assert.Equal(23, Count(board, @"PokerCard\(Clone\) \(0\.85, -1\.80\)"));
            Assert.Equal(0, Count(board, @"PokerCard\(Clone\) \(-0\.85, -1\.80\)"));

            string last = run.After("click ButtonHint", 3);
            Assert.Contains("DialogTwoButtons(Clone)/Message (0.00, 0.00) \"NO USEFUL MOVE DETECTED.\"", last);
            Assert.Contains("Button1/Text (0.00, 0.00) \"NEW GAME\"", last);
            Assert.Contains("Button2/Text (0.00, 0.00) \"REPLAY\"", last);
            Assert.Contains("solitaire_game_replay", run.After("click DialogTwoButtons(Clone)/Button2"));
            // Replay restores the deal's starting bottom row.
            Assert.Equal("JS 10C 5C JC 2C 3C AS", Session.Row(run.After("dump Board", 1), "0.70"));
        }
    }

    [Fact]
    public void TheRefillButtonRefillsOnceAGameFreeInTheFirstGameThenAfterAVideo() {
        using (Launcher player = new Launcher()) {
            // The first game refills free through Ok; in the next game the same button needs a
            // video.
            Session run = player.Launch(true, Play.TakeReward, Play.Repeat(Draw, 24),
                "click ButtonRefill", "wait 1", "click DialogUseRefill(Clone)/Ok", "wait 4", "dump Board", Play.Repeat(Draw, 24), "dump UI",
                "click ButtonGame", "wait 1", "click ButtonNew", "wait 4", Play.Repeat(Draw, 24),
                "click ButtonRefill", "wait 1", "click DialogUseRefill(Clone)/Video", "wait 4", "dump Board", Play.Repeat(Draw, 24), "dump UI");
            Assert.Contains("\"NO STOCK RUNS. WOULD YOU LIKE TO REFILL THE STOCKPILE?\"", run.After("click ButtonRefill"));
            Assert.Equal(24, Count(run.After("dump Board"), @"PokerCard\(Clone\) \(0\.85, -1\.80\)"));
            // One refill a game: after drawing through again, the refill button is gone and draw
            // is disabled.
            Assert.DoesNotContain("ButtonRefill", run.After("dump UI"));
            Assert.Contains("ButtonDraw (2.90, -1.80) [button disabled]", run.After("dump UI"));

            Assert.Contains("\"WATCH A SHORT VIDEO TO REFILL THE STOCKPILE.\"", run.After("click ButtonRefill", 1));
            string video = run.After("click DialogUseRefill(Clone)/Video");
            Assert.Contains("[host] rewarded video played", video);
            // Exactly one video start event is logged for the refill video.
            Assert.Equal(1, Count(video, "upload103 solitaire_video_start"));
            Assert.Contains("solitaire_Refill_use", video);
            Assert.Equal(24, Count(run.After("dump Board", 1), @"PokerCard\(Clone\) \(0\.85, -1\.80\)"));
            Assert.DoesNotContain("ButtonRefill", run.After("dump UI", 1));
        }
    }

    [Fact]
    public void TheLastStickFromTheWingBoxLeavesTheButtonDisabledOnceUsed() {
        using (Launcher player = new Launcher()) {
            // A stick and a video stick are used first; waiting 113.5 seconds brings the WingBox,
            // whose video grants one more stick.
            Session run = player.Launch(true, Play.TakeReward,
                "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Ok", "wait 0.5", "tap -4.5,0.7", "wait 3",
                "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Video", "wait 1", "tap 4.5,0.7", "wait 3",
                "wait 113.5", "click WingBox/Button", "wait 1", "click DialogUseMagic(Clone)/Video", "wait 1",
                "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Ok", "wait 0.5", "tap -1.5,0.7", "wait 3",
                "dump ButtonMagicStick");
            // Index 1 is the WingBox video, after which the button is enabled again.
            Assert.Contains("+ UI/ButtonMagicStick (3.90, -5.60) [button]", run.After("click DialogUseMagic(Clone)/Video", 1));
            Assert.Contains("DialogUseMagic(Clone)/Count (0.00, 0.00) \"1\"", run.After("click ButtonMagicStick", 2));
            Assert.Contains("[button disabled]", run.After("dump ButtonMagicStick"));
        }
    }
}

/// <summary>Runs one at a time: the tests that play the game in the test process share the engine.</summary>
[CollectionDefinition("HostSettings", DisableParallelization = true)]
public class HostSettingsCollection {
}

[Collection("HostSettings")]
public class DeadEndHostTests {
    const string GoldFinger = "click ButtonGoldFinger\nclick ButtonGoldFinger\nclick ButtonGoldFinger\nclick ButtonGoldFinger\nwait 1\n"
        + "type DialogGoldFinger(Clone)/Input deadend\nclick DialogGoldFinger(Clone)/Ok\nwait 1";

    /// <summary>Launches with the player's copy of host.json changed by <paramref name="change"/>.</summary>
    static Session LaunchWithHost(Action<JsonNode> change, params string[] commands) {
        // The host settings are changed on the player's copy before Launch; the returned Session
        // is used after the Launcher is disposed.
        using (Launcher player = new Launcher()) {
            change(player.Host);
            return player.Launch(true, commands);
        }
    }

    [Fact]
    public void AVideoNotReadyWaitsFifteenSecondsThenContinueAsksAgain() {
        // With video_fill false, no rewarded video ever loads.
        Session run = LaunchWithHost(host => host["ads"]["video_fill"] = false, Play.TakeReward,
            "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Ok", "wait 0.5", "tap sprite:5C", "wait 3",
            "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Video", "wait 14.5", "wait 1.5",
            "click DialogVideoLoadFail(Clone)/Continue", "wait 1", "wait 15", "click DialogVideoLoadFail(Clone)/Close", "wait 1",
            "dump ForegroundCanvas", "dump ButtonMagicStick");
        Assert.Contains("+ DialogManager/ForegroundCanvas/DialogRequestRewardVideo(Clone)/Message (0.00, 0.00) \"LOADING VIDEO...\"",
            run.After("click DialogUseMagic(Clone)/Video"));
        // The fail dialog must not appear by 14.5 seconds, but must appear by 16 seconds.
        Assert.DoesNotContain("DialogVideoLoadFail", run.After("wait 14.5"));
        Assert.Contains("+ DialogManager/ForegroundCanvas/DialogVideoLoadFail(Clone)/Message (0.00, 0.00) \"NO VIDEO IS AVAILABLE NOW.\"",
            run.After("wait 1.5"));
        string again = run.After("click DialogVideoLoadFail(Clone)/Continue");
        Assert.Contains("video_trigger_show obj= tab=0 entrance=1", again);
        Assert.Contains("+ DialogManager/ForegroundCanvas/DialogRequestRewardVideo(Clone)", again);
        // Asking again fails again after another 15 seconds.
        Assert.Contains("+ DialogManager/ForegroundCanvas/DialogVideoLoadFail(Clone)", run.After("wait 15"));
        // After Close, the wild card dialog is back and the button is still enabled.
        Assert.Contains("DialogUseMagic(Clone)", run.After("dump ForegroundCanvas"));
        Assert.Contains("ButtonMagicStick (3.90, -5.60) [button]", run.After("dump ButtonMagicStick"));
        // No Mask appears from the video click onward, so the stick is never armed.
        Assert.DoesNotContain("Board/Mask", run.Text.Substring(run.Text.IndexOf("> click DialogUseMagic(Clone)/Video")));
    }

    [Fact]
    public void OnGameDeadEndOffersTheStickAndInADailyGameReplayOrCancel() {
        // The forced flag lets the gold finger dialog appear.
        Session run = LaunchWithHost(host => host["build_config"]["FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION"] = true, Play.TakeReward,
            GoldFinger, "click DialogUseMagic(Clone)/Cancel", "wait 1",
            "click ButtonGame", "wait 1", "click ButtonDailyChallenge", "wait 1", "click DialogDailyChallenge(Clone)/Play", "wait 4",
            "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Ok", "wait 0.5", "tap -4.5,0.7", "wait 3",
            "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Video", "wait 1", "tap 4.5,0.7", "wait 3",
            GoldFinger, "click DialogTwoButtons(Clone)/Button1", "wait 4");
        Assert.Contains("\"NO USEFUL MOVE DETECTED. DO YOU WANT TO USE THE WILD CARD?\"", run.After("click DialogGoldFinger(Clone)/Ok"));
        // The second forced dead end happens in the daily game, where the choices are replay or
        // cancel instead of new game or replay.
        string daily = run.After("click DialogGoldFinger(Clone)/Ok", 1);
        Assert.Contains("DialogTwoButtons(Clone)/Message (0.00, 0.00) \"NO USEFUL MOVE DETECTED.\"", daily);
        Assert.Contains("Button1/Text (0.00, 0.00) \"REPLAY\"", daily);
        Assert.Contains("Button2/Text (0.00, 0.00) \"CANCEL\"", daily);
        // The tab may be 4 or 5, the two values the daily tests log on an even day and on day 1.
        Assert.Matches("solitaire_game_replay obj= entrance= tab=[45] ", run.After("click DialogTwoButtons(Clone)/Button1"));
    }
}
