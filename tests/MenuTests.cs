// The game menu and what hangs off it (settings, about, redeem code, feedback), the host's version check,
// the gold finger console and the screenshot tool, each played through scene Main as the start builds it.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test drives Launcher's player with a script; the consts below are script pieces joined by
/// newlines just as Launch joins commands, and tests set Launcher.Host before a launch to choose
/// what the host answers.
/// </summary>
public class MenuTests {
    /// <summary>
    /// Opens the game menu, then its settings, one second apart.
    /// </summary>
    const string ToSettings = "click ButtonGame\nwait 1\nclick ButtonSettings\nwait 1";
    /// <summary>
    /// Goes on from settings into About, whose Support button opens the redeem code dialog.
    /// </summary>
    const string ToRedeemCode = ToSettings + "\nclick ButtonAboutUs\nwait 1\nclick ButtonSupport\nwait 1";
    /// <summary>
    /// Four taps with no wait between them, then one second before the next command.
    /// </summary>
    const string OpenConsole = "click ButtonGoldFinger\nclick ButtonGoldFinger\nclick ButtonGoldFinger\nclick ButtonGoldFinger\nwait 1";

    /// <summary>
    /// Opens the console, types the command into its input and presses Ok; each call carries its
    /// own four taps.
    /// </summary>
    static string Command(string command) {
        return OpenConsole + "\ntype DialogGoldFinger(Clone)/Input " + command + "\nclick DialogGoldFinger(Clone)/Ok\nwait 1";
    }

    [Fact]
    public void GameMenuDealsInTheChosenModeReplaysAndMarksTheUnseenDailyChallenge() {
        using (Launcher player = new Launcher()) {
            // A fresh player in the default mode opens the menu, picks two suits, deals, removes
            // KS, replays, visits the daily challenge, then looks at the menu again.
            Session run = player.Launch(true, Play.TakeReward, "click ButtonGame", "wait 1", "dump DialogGameMenu(Clone)",
                "toggle ToggleTwoSuit", "dump ItemToggleCardSuit", "click ButtonNew", "wait 3", "dump Board",
                "tap sprite:KS", "wait 2", "click ButtonGame", "wait 1", "click ButtonReplay", "wait 3", "dump Board",
                "click ButtonGame", "wait 1", "click ButtonDailyChallenge", "wait 1", "click DialogDailyChallenge(Clone)/Close", "wait 1",
                "click ButtonGame", "wait 1", "dump DialogGameMenu(Clone)", "click DialogGameMenu(Clone)/Close", "wait 1", "dump DialogManager");
            string menu = run.After("dump DialogGameMenu(Clone)");
            // The selected mode's toggle is on and disabled, so tapping it cannot turn it off; the
            // red dot marks the unseen daily challenge.
            Assert.Contains("ToggleOneSuit (0.00, 0.00) [toggle on disabled]", menu);
            Assert.Contains("RedDot", menu);
            Assert.DoesNotContain("ButtonRemoveAds", menu);
            string toggles = run.After("dump ItemToggleCardSuit");
            Assert.Contains("ToggleOneSuit (0.00, 0.00) [toggle off]", toggles);
            // Picking TwoSuit turns OneSuit off and locks TwoSuit in its place.
            Assert.Contains("ToggleTwoSuit (0.00, 0.00) [toggle on disabled]", toggles);

            string dealt = run.After("dump Board");
            // TwoSuit deals with RecyclesLeft 2 and the same bottom row as the game_mode 3 deal in
            // JobTests' undo test.
            Assert.Contains("RecyclesLeft (0.85, -3.05) \"2\"", dealt);
            Assert.Equal("8H 6D KS KC 2C 5C JC", Session.Row(dealt, "0.70"));
            // Replay deals the same game again: KS, removed by the tap, is back in the row and the
            // recycles are 2 again.
            string replayed = run.After("dump Board", 1);
            Assert.Equal("8H 6D KS KC 2C 5C JC", Session.Row(replayed, "0.70"));
            Assert.Contains("RecyclesLeft (0.85, -3.05) \"2\"", replayed);

            Assert.Contains("+ DialogManager/ForegroundCanvas/DialogDailyChallenge(Clone)", run.After("click ButtonDailyChallenge"));
            // Once the daily challenge has been opened, the menu's red dot is gone; closing the
            // menu leaves no menu dialog.
            Assert.DoesNotContain("RedDot", run.After("dump DialogGameMenu(Clone)", 1));
            Assert.DoesNotContain("DialogGameMenu", run.After("dump DialogManager"));
        }
    }

    [Fact]
    public void TheSelectedModeToggleIsLockedAndTheModeChosenIsDealtAtTheNextLaunch() {
        using (Launcher player = new Launcher()) {
            // A launch that is not fresh reads game_mode 5 and deals with RecyclesLeft 4, with
            // FourSuit as the selected toggle.
            player.SavePrefs("{\"ints\":{\"game_mode\":5}}");
            Session run = player.Launch(false, Play.TakeReward, "dump RecyclesLeft", "click ButtonGame", "wait 1",
                "toggle ToggleFourSuit", "dump ItemToggleCardSuit", "toggle ToggleOneSuit", "dump ItemToggleCardSuit");
            Assert.Contains("\"4\"", run.After("dump RecyclesLeft"));
            // Toggling the already selected FourSuit changes nothing: it stays on and locked.
            Assert.Contains("ToggleFourSuit (0.00, 0.00) [toggle on disabled]", run.After("dump ItemToggleCardSuit"));
            // Toggling OneSuit moves the lock to it and turns FourSuit off.
            Assert.Contains("ToggleOneSuit (0.00, 0.00) [toggle on disabled]", run.After("dump ItemToggleCardSuit", 1));
            Assert.Contains("ToggleFourSuit (0.00, 0.00) [toggle off]", run.After("dump ItemToggleCardSuit", 1));
            // No New was pressed, yet the next launch deals with RecyclesLeft 0, so the chosen
            // mode takes effect at the next launch.
            Assert.Contains("\"0\"", player.Launch(false, "wait 3", "dump RecyclesLeft").After("dump RecyclesLeft"));
        }
    }

    [Fact]
    public void SettingsStopAndBringBackTheIdleHintKeepTheLeftHandAndOpenAboutAndFeedback() {
        using (Launcher player = new Launcher()) {
            // With the auto hint switched off, 12 seconds pass without a hint; switched back on, a
            // hint comes within 10.5 s.
            Session run = player.Launch(true, Play.TakeReward, "tap sprite:KC", ToSettings, "toggle ToggleAutoHint", "wait 12",
                "toggle ToggleAutoHint", "wait 10.5", "toggle ToggleLeftHand", "wait 1", "dump UI",
                "click ButtonAboutUs", "wait 1", "click DialogAboutUs(Clone)/Close", "wait 1", "click ButtonFeedBack", "wait 1");
            Assert.DoesNotContain("New Game Object", run.After("wait 12"));
            // The idle hint again sends 3C to its partner 10C at x -3.00 in the bottom row.
            Assert.Contains("+ Board/New Game Object (-3.00, 0.70) sprite=3C", run.After("wait 10.5"));
            // Left hand mirrors the stock place: the deck base and the offered 8H move to x -0.85.
            string mirrored = run.After("toggle ToggleLeftHand");
            Assert.Contains("+ Board/Deck/cardbase0 (-0.85, -1.80)", mirrored);
            Assert.Contains("+ Board/PokerCard(Clone) (-0.85, -1.80) sprite=8H", mirrored);
            // The magic stick button is swapped for its left-hand twin; the open paren in the next
            // check keeps ButtonMagicStickLeft from matching.
            Assert.Contains("ButtonMagicStickLeft (-3.90, -5.60)", run.After("dump UI"));
            Assert.DoesNotContain("ButtonMagicStick (", run.After("dump UI"));
            Assert.Contains("+ DialogManager/ForegroundCanvas/DialogAboutUs(Clone)", run.After("click ButtonAboutUs"));
            Assert.Contains("+ DialogManager/ForegroundCanvas/DialogFeedBack(Clone)", run.After("click ButtonFeedBack"));

            // A later launch on the same folder keeps the left-hand layout.
            Session next = player.Launch(false, "wait 3", "dump Board/Deck", "dump UI");
            Assert.Contains("cardbase0 (-0.85, -1.80)", next.After("dump Board/Deck"));
            Assert.Contains("ButtonMagicStickLeft (-3.90, -5.60)", next.After("dump UI"));
        }
    }

    [Fact]
    public void AboutShowsTheHostsBuildAndItsButtonsReachTheHost() {
        using (Launcher player = new Launcher()) {
            // The About dialog reads these host values and shows them as V2.3.4 (234).
            player.Host["build_config"]["VERSION_CODE"] = 234;
            player.Host["build_config"]["VERSION_NAME"] = "2.3.4";
            // Every About button except Support prints a [host] line naming what the host is asked
            // to open; Support opens the redeem code dialog instead.
            Session run = player.Launch(false, Play.TakeReward, ToSettings, "click ButtonAboutUs", "wait 1",
                "click ButtonFacebook", "click ButtonGooglePlay", "click ButtonAdChoice", "click ButtonPolicy", "click ButtonSupport");
            Assert.Contains("Version (0.00, 0.00) \"V2.3.4 (234)\"", run.After("click ButtonAboutUs"));
            Assert.Contains("[host] open URL https://www.facebook.com/ExampleStudioPage/", run.After("click ButtonFacebook"));
            Assert.Contains("[host] open Google Play page", run.After("click ButtonGooglePlay"));
            Assert.Contains("[host] open URL https://m.facebook.com/ads/audience_network/?_rdr", run.After("click ButtonAdChoice"));
            Assert.Contains("[host] open URL http://cdn.example/games/privacy.html", run.After("click ButtonPolicy"));
            Assert.Contains("+ DialogManager/ForegroundCanvas/DialogRedeemCode(Clone)", run.After("click ButtonSupport"));
        }
    }

    [Fact]
    public void AGoodRedeemCodeGrantsItsCoinsAndAnEmptyOneGetsTheHostsError() {
        using (Launcher player = new Launcher()) {
            // Ok is first pressed on an empty input, then COINS500 is typed and sent.
            Session run = player.Launch(true, Play.TakeReward, ToRedeemCode, "click DialogRedeemCode(Clone)/Ok", "wait 1",
                "dump DialogManager", "type DialogRedeemCode(Clone)/Input COINS500", "click DialogRedeemCode(Clone)/Ok", "wait 1",
                "dump DialogManager");
            string refused = run.After("dump DialogManager");
            // The empty code puts the error text in the dialog, with no requesting dialog shown
            // and no coins changed.
            Assert.Contains("Error (0.00, 0.00) \"This code is not valid.\"", refused);
            Assert.DoesNotContain("DialogRequesting", refused);
            Assert.DoesNotContain("solitaire_coin_change", run.After("click DialogRedeemCode(Clone)/Ok"));

            // The first coin total in the output comes from the daily reward, which comes before
            // the redeem; with a reward of 100 the grant must show a total of 600.
            int daily = int.Parse(Regex.Match(run.Text, @"solitaire_coin_total obj=(\d+)").Groups[1].Value);
            string granted = run.After("click DialogRedeemCode(Clone)/Ok", 1);
            // The grant is logged with tab=3, while the gold finger's addcoin logs tab=1.
            Assert.Contains("solitaire_coin_change obj=500 entrance= tab=3", granted);
            Assert.Contains("solitaire_coin_total obj=" + (daily + 500) + " ", granted);
            string after = run.After("dump DialogManager", 1);
            Assert.Contains("Content (0.00, 0.00) \"YOU GOT 500 COINS.\"", after);
            Assert.DoesNotContain("DialogRedeemCode", after);
        }
    }

    [Fact]
    public void FeedbackSendsItsTextToTheHostAndAnEmptyOneNothing() {
        using (Launcher player = new Launcher()) {
            Session run = player.Launch(true, Play.TakeReward, ToSettings, "click ButtonFeedBack", "wait 1",
                "click DialogFeedBack(Clone)/Ok", "wait 1", "dump DialogManager", "click ButtonFeedBack", "wait 1",
                "type DialogFeedBack(Clone)/Input More themes please", "click DialogFeedBack(Clone)/Ok", "wait 1", "dump DialogManager");
            // An empty feedback sends nothing to the host and just closes the dialog.
            Assert.DoesNotContain("[host]", run.After("click DialogFeedBack(Clone)/Ok"));
            Assert.DoesNotContain("DialogFeedBack", run.After("dump DialogManager"));
            string sent = run.After("click DialogFeedBack(Clone)/Ok", 1);
            // Typed text goes to the host as feedback, along with a thank-you toast and a
            // solitaire_feedback_send event, and the dialog closes.
            Assert.Contains("[host] toast Thanks for your comments.", sent);
            Assert.Contains("[host] feedback More themes please", sent);
            Assert.Contains("solitaire_feedback_send", sent);
            Assert.DoesNotContain("DialogFeedBack", run.After("dump DialogManager", 1));
        }
    }

    [Fact]
    public void TheVersionCheckOffersANewerBuildOrSaysThisIsTheLatest() {
        using (Launcher player = new Launcher()) {
            // A newer version from the host opens a scroll text dialog with its detail;
            // ButtonRight opens the update address and closes the dialog.
            player.Host["version"] = JsonNode.Parse(
                "{\"version_number\":101,\"version_name\":\"1.0.1\",\"detail\":\"New themes.\",\"url\":\"https://example.org/update\"}");
            Session newer = player.Launch(false, "wait 1", "dump DialogScrollText(Clone)", "click ButtonRight", "wait 1", "dump DialogManager");
            Assert.Contains("Content (0.00, 0.00) \"New themes.\"", newer.After("dump DialogScrollText(Clone)"));
            Assert.Contains("[host] open update URL https://example.org/update", newer.After("click ButtonRight"));
            Assert.DoesNotContain("DialogScrollText", newer.After("dump DialogManager"));
        }
        using (Launcher player = new Launcher()) {
            // A version_number of 100 gets the latest-version message instead; its expected text
            // holds a backslash and n, not a line break.
            player.Host["version"] = JsonNode.Parse("{\"version_number\":100,\"version_name\":\"1.0.0\"}");
            Session same = player.Launch(false, "wait 1", "dump DialogManager");
            Assert.Contains("Content (0.00, 0.00) \"THIS IS THE LATEST VERSION.\\nv1.0.0(100)\"", same.After("dump DialogManager"));
            Assert.DoesNotContain("DialogScrollText", same.After("dump DialogManager"));
        }
        using (Launcher player = new Launcher()) {
            // With Host as loaded from host.json and a fresh launch, neither version dialog opens.
            string none = player.Launch(true, "wait 1", "dump DialogManager").After("dump DialogManager");
            Assert.DoesNotContain("DialogNoUpdate", none);
            Assert.DoesNotContain("DialogScrollText", none);
        }
    }

    [Fact]
    public void GoldFingerOpensOnFourQuickTapsAndRunsEachCommand() {
        using (Launcher player = new Launcher()) {
            // With this flag set, four quick taps open the console.
            player.Host["build_config"]["FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION"] = true;
            // Every move goes once "win" is on: each drag pairs a free card with any card.
            string cheat = "JS-10C 5C-JC 2C-3C AS-5D 6H-9D 2S-8S 3H-4H AC-AD JH-KD 9S-QS QC-4C 9C-5S 7S-4D 3S-KS";
            // The script taps three times, waits 3 s and taps a fourth time, then runs addcoin
            // 250, showfps, deadend (its wild card offer is cancelled), clear and win, followed by
            // 14 drags that take all 28 pyramid cards.
            Session run = player.Launch(false, Play.TakeReward,
                "click ButtonGoldFinger\nclick ButtonGoldFinger\nclick ButtonGoldFinger\nwait 3\nclick ButtonGoldFinger", "dump DialogManager",
                Command("addcoin 250"), Command("showfps"), Command("deadend"), "dump DialogManager", "click DialogUseMagic(Clone)/Cancel", "wait 1",
                Command("clear"), Command("win"), Play.Moves(cheat), "wait 3", "click ButtonSkipCelebrate", "wait 1", "dump DialogManager");
            // The fourth tap came 3 s after the first: the count starts over.
            Assert.DoesNotContain("DialogGoldFinger", run.After("dump DialogManager"));
            // The first console Ok, addcoin 250, logs a coin change of 250 and a total 250 above
            // the daily reward's.
            string coins = run.After("click DialogGoldFinger(Clone)/Ok");
            Assert.Contains("solitaire_coin_change obj=250 entrance= tab=1", coins);
            int daily = int.Parse(Regex.Match(run.Text, @"solitaire_coin_total obj=(\d+)").Groups[1].Value);
            Assert.Contains("solitaire_coin_total obj=" + (daily + 250) + " ", coins);
            Assert.Contains("[host] gold finger command showfps", run.After("click DialogGoldFinger(Clone)/Ok", 1));
            // deadend brings up the wild card dialog, seen in the second DialogManager dump.
            Assert.Contains("\"NO USEFUL MOVE DETECTED. DO YOU WANT TO USE THE WILD CARD?\"", run.After("dump DialogManager", 1));
            // By the end of the run the prefs file holds no log_t key, the value RuleTests sets to
            // two days ago to bring the daily reward back.
            Assert.DoesNotContain("log_t", File.ReadAllText(Path.Combine(player.Data, "playerprefs.json")));
            // Winning by cheat still logs one game win and opens the result dialog.
            Assert.Single(Regex.Matches(run.Text, "solitaire_game_win obj="));
            Assert.Contains("DialogGameResult(Clone)", run.After("dump DialogManager", 2));
            Assert.DoesNotContain("[exception]", run.Text);
        }
    }

    [Fact]
    public void GoldFingerTapsDoNothingWhenTheBuildDoesNotAllowIt() {
        using (Launcher player = new Launcher()) {
            // Version code 101 with the flag left as host.json has it: the player prints the flag
            // as False, and two rounds of four quick taps open no console.
            player.Host["build_config"]["VERSION_CODE"] = 101;
            Session run = player.Launch(false, Play.TakeReward, OpenConsole, OpenConsole, "dump DialogManager");
            Assert.Contains("FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION = False", run.Text);
            Assert.DoesNotContain("DialogGoldFinger", run.After("dump DialogManager"));
        }
    }

    [Fact]
    public void TheScreenshotToolWritesABlankCaptureOfTheScreensSize() {
        using (Launcher player = new Launcher()) {
            // Before a file name is typed the tool shows no button; typing board.png adds the Take
            // A Shot button.
            Session run = player.Launch(true, "wait 1", "dump CaptureScreenShot", "type CaptureScreenShot/GUILayout.TextField board.png",
                "click CaptureScreenShot/GUILayout.Button", "wait 2", "dump CaptureScreenShot");
            Assert.DoesNotContain("GUILayout.Button", run.After("dump CaptureScreenShot"));
            Assert.Contains("+ CaptureScreenShot/GUILayout.Button (0.00, 0.00) \"Take A Shot\" [button]",
                run.After("type CaptureScreenShot/GUILayout.TextField board.png"));
            // Pressing the button removes the text field, which is back by the later dump.
            Assert.Contains("- CaptureScreenShot/GUILayout.TextField (0.00, 0.00) input=\"board.png\"", run.After("click CaptureScreenShot/GUILayout.Button"));
            Assert.Contains("GUILayout.TextField (0.00, 0.00) input=\"board.png\"", run.After("dump CaptureScreenShot", 1));
            // The capture is written into the data folder's ScreenShots folder under the typed
            // name.
            byte[] png = File.ReadAllBytes(Path.Combine(player.Data, "ScreenShots", "board.png"));
            // The first four bytes are the start of the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            // Bytes 16 to 23 are the IHDR chunk's width and height, four bytes each and
            // big-endian, so the image size is pinned here.
            Assert.Equal(new byte[] { 0, 0, 4, 56, 0, 0, 7, 128 }, png.Skip(16).Take(8));
        }
    }
}
