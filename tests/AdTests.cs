// GDPR consent, interstitials, the banner, the game menu's native ad, rewarded videos and the wing box, each
// played through scene Main as the start builds it, on the host stand-in's settings or a copy of them.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

[Collection("HostSettings")]
public class AdTests {
    const string Menu = "click ButtonGame\nwait 1";
    const string NewGame = "click ButtonGame\nwait 1\nclick ButtonNew\nwait 4";
    const string Settings = "click ButtonGame\nwait 1\nclick ButtonSettings\nwait 1\ndump DialogSettings(Clone)";

    /// <summary>A player whose launches read a copy of stubs/Android/host.json changed by <paramref name="change"/>.</summary>
    static Launcher WithHost(Action<JsonNode> change) {
        Launcher player = new Launcher();
        change(player.Host);
        return player;
    }

    static int Count(string text, string pattern) {
        return Regex.Matches(text, pattern).Count;
    }

    [Fact]
    public void UnderGdprTheAgreementComesFirstAndTheChoiceIsKeptUntilWithdrawn() {
        // The same player is launched twice, so the second run can check that the consent given in
        // the first run is not asked for again.
        using (Launcher player = WithHost(host => host["gdpr_region"] = true)) {
            // Pressing escape while the agreement is up must not dismiss it, because the dump
            // taken right after still lists DialogGDPRAgreement.
            Session first = player.Launch(false, "wait 3", "key escape", "wait 1", "dump ForegroundCanvas",
                "click DialogGDPRAgreement(Clone)/Positive", "wait 1", "click DialogAgree(Clone)/Positive", "wait 1",
                "dump ForegroundCanvas");
            // The agreement has to be animated in before the draw-reward dialog, since both are
            // compared by where their show lines first appear in the log.
            Assert.True(first.Text.IndexOf("DialogGDPRAgreement   AnimateShowStart") < first.Text.IndexOf("DialogDrawRewardController   AnimateShowStart"));
            Assert.Contains("[host] GDPR agreement shown", first.Text);
            Assert.Contains("DialogGDPRAgreement(Clone)", first.After("dump ForegroundCanvas"));
            string agreed = first.After("click DialogGDPRAgreement(Clone)/Positive");
            Assert.Contains("[host] GDPR agreed", agreed);
            // The consent is acknowledged by a thank-you message, which is logged as a new object
            // under the foreground canvas.
            Assert.Contains("+ DialogManager/ForegroundCanvas/DialogAgree(Clone)/Message (0.00, 0.00) \"THANK YOU FOR YOUR CONSENT.\"", agreed);
            // The second dump, taken after both Positive clicks, must hold neither the thank-you
            // dialog nor the agreement.
            Assert.DoesNotContain("DialogAgree", first.After("dump ForegroundCanvas", 1));
            Assert.DoesNotContain("DialogGDPRAgreement", first.After("dump ForegroundCanvas", 1));

            // The Settings fragment opens and dumps the settings dialog; consent is then withdrawn
            // and confirmed, and the deletion notice is dismissed with Negative.
            Session second = player.Launch(false, "wait 3", Settings,
                "click ButtonCancelGDPR", "wait 1", "click DialogCancelGDPR(Clone)/Positive", "wait 1", "dump ForegroundCanvas",
                "click DialogDelete(Clone)/Negative");
            Assert.DoesNotContain("DialogGDPRAgreement", second.Text);
            // The withdraw button is present here in a GDPR region; the interstitial test, run
            // without gdpr_region, checks that it is absent.
            Assert.Contains("ButtonCancelGDPR (0.00, 0.00) [button]", second.After("dump DialogSettings(Clone)"));
            Assert.Contains("[host] GDPR disagreed, user data deleted (arg1=2)", second.After("click DialogCancelGDPR(Clone)/Positive"));
            Assert.Contains("Message (0.00, 0.00) \"YOUR DATA HAS BEEN DELETED.\"", second.After("dump ForegroundCanvas"));
            // Negative on the deletion notice ends the game, so the quit marker is the last line
            // of the log.
            Assert.EndsWith("(the game quit)\n", second.After("click DialogDelete(Clone)/Negative"));
        }
    }

    [Fact]
    public void DisagreeingWithoutNetworkShowsTheNetErrorWhoseRetryAsksAgain() {
        // With no network the data deletion request fails, which is the path under test.
        using (Launcher player = WithHost(host => { host["gdpr_region"] = true; host["network"] = false; })) {
            Session run = player.Launch(false, "wait 3", "click DialogGDPRAgreement(Clone)/Negative", "wait 1",
                "click DialogDisagree(Clone)/Negative", "wait 1", "dump ForegroundCanvas",
                "click DialogNetError(Clone)/Positive", "wait 1", "dump ForegroundCanvas");
            Assert.Contains("+ DialogManager/ForegroundCanvas/DialogDisagree(Clone)/Message (0.00, 0.00) \"WITHOUT YOUR CONSENT YOUR DATA WILL BE DELETED.\"",
                run.After("click DialogGDPRAgreement(Clone)/Negative"));
            // The disagree confirmation first shows a deleting-data progress dialog, and only then
            // is the failure logged.
            string failed = run.After("click DialogDisagree(Clone)/Negative");
            Assert.Contains("+ DialogManager/ForegroundCanvas/DialogDeletingData(Clone)", failed);
            Assert.Contains("[host] GDPR data deletion failed: no network", failed);
            Assert.Contains("DialogNetError(Clone)", run.After("dump ForegroundCanvas"));
            // By the time of the first dump the progress dialog is gone and the net error has
            // taken its place.
            Assert.DoesNotContain("DialogDeletingData", run.After("dump ForegroundCanvas"));
            // Retry repeats the deletion, which fails again for the same reason.
            Assert.Contains("[host] GDPR data deletion failed: no network", run.After("click DialogNetError(Clone)/Positive"));
            Assert.Contains("DialogDisagree(Clone)", run.After("dump ForegroundCanvas", 1));
            // After the retry the disagree dialog is back, and exactly one net error is listed, so
            // the retry does not stack a second copy.
            Assert.Single(Regex.Matches(run.After("dump ForegroundCanvas", 1), "DialogNetError"));
        }
    }

    [Fact]
    public void InterstitialsShowAtLaunchOnANewGameOutsideTheGapOnResumeAndOnQuit() {
        using (Launcher player = new Launcher()) {
            // The script starts three new games, with a six-second wait before the third, then
            // resumes and quits through the escape dialog.
            Session run = player.Launch(true, Play.TakeReward, Settings, "click DialogSettings(Clone)/Close", "wait 1",
                NewGame, NewGame, "wait 6", NewGame, "resume", "key escape", "wait 1", "click DialogTwoButtons(Clone)/Button1");
            // The launch interstitial is logged before the first scripted "wait 3" is echoed,
            // which puts it during startup.
            Assert.True(run.Text.IndexOf("[host] show launch interstitial") < run.Text.IndexOf("> wait 3"));
            Assert.DoesNotContain("DialogGDPRAgreement", run.Text);
            Assert.DoesNotContain("ButtonCancelGDPR", run.After("dump DialogSettings(Clone)"));
            // With unchanged settings the game menu keeps the plain header, whereas the native-ad
            // test sets native_ad_class.
            Assert.Contains("NormalHeader", run.After("click ButtonGame"));

            // The first new game shows interstitial placement 7980.
            Assert.Contains("[host] show ad 7980", run.After("click ButtonNew"));
            // The second new game starts right after the first and falls inside the gap, so no
            // trigger is logged at all, yet the game-open event still is.
            string inGap = run.After("click ButtonNew", 1);
            Assert.DoesNotContain("ad_full_trigger", inGap);
            Assert.Contains("solitaire_game_open", inGap);
            // Past the gap it is asked for again, but nothing loaded it since it was shown.
            string pastGap = run.After("click ButtonNew", 2);
            Assert.Contains("ad_full_trigger obj= tab=0 entrance=FullScreenEnterGame", pastGap);
            Assert.DoesNotContain("show ad 7980", pastGap);

            // Resuming shows its own placement, 7982, and quitting from the two-button dialog
            // shows 7981 just before the game quits.
            Assert.Contains("[host] show ad 7982", run.After("resume"));
            string quit = run.After("click DialogTwoButtons(Clone)/Button1");
            Assert.Contains("[host] show ad 7981", quit);
            Assert.EndsWith("(the game quit)\n", quit);
        }
    }

    /// <summary>Runs in this process, so that the test's own call can buy the product.</summary>
    [Fact]
    public void OnceAdsAreRemovedNoInterstitialBannerOrNativeAdShows() {
        // A GUID-named temp folder gives each run empty data for --fresh, and the script file sits
        // beside it as the same path plus ".txt".
        string data = Path.Combine(Path.GetTempPath(), "solitaire-test-" + Guid.NewGuid().ToString("N"));
        string script = data + ".txt";
        // The script holds one command per line; Play.TakeReward and NewGame expand into several
        // lines each.
        File.WriteAllText(script, string.Join("\n", Play.TakeReward, NewGame, "resume", Menu,
            "key escape", "wait 1", "key escape", "wait 1", "click DialogTwoButtons(Clone)/Button1") + "\n");
        // The log is read from the console, so Console.Out is swapped for a StringWriter while
        // Main runs.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // The product is marked as bought before Main starts, so the game sees it as owned from
        // launch.
        IapManager.MarkPurchasedForTest(IapManager.PRODUCT_ID_REMOVE_ADS);
        try {
            Console.SetOut(output);
            Program.Main(new[] { "--fresh", "--data", data, script });
        } finally {
            Console.SetOut(console);
            Launcher.ClearEngine();
            File.Delete(script);
            Directory.Delete(data, true);
        }
        // The captured text is wrapped in a Session, so the same After lookups work as for
        // launched runs.
        Session run = new Session(output.ToString());
        Assert.DoesNotContain("interstitial", run.Text);
        Assert.DoesNotContain("[host] show ad", run.Text);
        Assert.DoesNotContain("ad_full_trigger", run.Text);
        // Not even a banner load is logged, not just its display.
        Assert.DoesNotContain("VMID Loaded", run.Text);
        Assert.Contains("NormalHeader", run.After("click ButtonGame"));
        Assert.DoesNotContain("native ad", run.Text);
        Assert.EndsWith("(the game quit)\n", run.After("click DialogTwoButtons(Clone)/Button1"));
    }

    [Fact]
    public void TheBannerShowsWithoutDialogsAndReloadsAfterTheConfiguredSeconds() {
        // The value 30 goes under abtest.bot_banner_config; the reload is expected inside the
        // final four-second wait and not during the seventeen before it.
        using (Launcher player = WithHost(host => host["abtest"]["bot_banner_config"] = 30)) {
            Session run = player.Launch(false, Play.TakeReward,
                Menu, "click DialogGameMenu(Clone)/Close", "wait 1", "wait 17", "wait 4");
            // Early in the reward step the banner is hidden rather than shown.
            Assert.DoesNotContain("show ad 7983", run.After("wait 3"));
            Assert.Contains("[host] hide ad 7983", run.After("wait 3"));
            // The banner comes back at a later one-second wait.
            Assert.Contains("[host] show ad 7983", run.After("wait 1", 1));
            // Opening the game menu hides the banner, and a later one-second wait, after the menu
            // is closed, shows it again.
            Assert.Contains("[host] hide ad 7983", run.After("click ButtonGame"));
            Assert.Contains("[host] show ad 7983", run.After("wait 1", 3));
            // No banner traffic at all during the seventeen-second wait, so the reload cannot have
            // come early.
            Assert.DoesNotContain("7983", run.After("wait 17"));
            string reload = run.After("wait 4");
            Assert.Contains("VMID Loaded == 7983", reload);
            Assert.Contains("[host] show ad 7983", reload);
        }
    }

    [Fact]
    public void TheGameMenuHeaderFollowsTheNativeAdClassAndDrivesItsView() {
        // Each pair holds a native ad class name and the header object the game menu should build
        // for it.
        foreach (string[] ad in new[] { new[] { "com.facebook.ads.NativeAd", "FbHeader" }, new[] { "com.mopub.nativeads.StaticNativeAd", "MopubHeader" } }) {
            using (Launcher player = WithHost(host => host["ads"]["native_ad_class"] = ad[0])) {
                Session run = player.Launch(false, Play.TakeReward, Menu, "click DialogGameMenu(Clone)/Close", "wait 1");
                string menu = run.After("click ButtonGame");
                Assert.Contains("+ DialogManager/ForegroundCanvas/DialogGameMenu(Clone)/Frame/" + ad[1] + "/NativeAd", menu);
                Assert.DoesNotContain("NormalHeader", menu);
                // The header reports the ad's screen rectangle to the host; only its shape, four
                // whole numbers, is checked.
                Assert.Matches(@"\[host\] native ad 7984 rect left=\d+ right=\d+ top=\d+ bottom=\d+", menu);
                string closed = run.After("wait 1", 3);
                // After Close the native view must be reported gone before it is destroyed.
                Assert.True(closed.IndexOf("[host] native ad 7984 gone") < closed.IndexOf("[host] native ad 7984 destroyed"));
            }
        }
    }

    [Fact]
    public void TheChestsVideoPlaysOnceAndOpensTheChestForItsCoins() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs("{\"ints\":{\"get_reward_count_free\":2}}");
            // The winning moves run first, then the celebration is skipped, the reward is taken,
            // the chest is opened and its second card is turned.
            Session run = player.Launch(false, Play.TakeReward, Play.Moves(Play.ToLastStockCard + " " + Play.ToWin),
                "wait 1", "click ButtonSkipCelebrate", "click ButtonGetReward", "wait 1", "click ButtonChest", "wait 4",
                "click PanelDrawReward/DrawRewardCard/Card2/Back", "wait 6");
            // Substring takes a start and a length, so this slices from the winning tap on KS up
            // to the chest click, which covers the win and its celebration.
            string won = run.Text.Substring(run.Text.IndexOf("> tap sprite:KS"), run.Text.IndexOf("> click ButtonChest") - run.Text.IndexOf("> tap sprite:KS"));
            Assert.Contains("[host] hide ad 7983", won);
            Assert.DoesNotContain("show ad 7983", won);

            // Before the chest is clicked, the reward panel shows the chest as ready with a video
            // tag.
            Assert.Contains("ChestReady/shipin", run.After("click ButtonGetReward"));
            string video = run.After("click ButtonChest");
            // Counting matches rather than testing for presence proves the single chest click
            // played the video only once.
            Assert.Equal(1, Count(video, @"\[host\] rewarded video played"));
            Assert.Contains("upload103 solitaire_video_start obj= tab=0 entrance=3", video);
            // The video starts straight away, without any request dialog.
            Assert.DoesNotContain("DialogRequestRewardVideo", video);
            Assert.Contains("PanelDrawReward/DrawRewardCard", run.After("wait 4"));
            // From the chest click on, coins change exactly once, for the one card turned.
            Assert.Equal(1, Count(run.Text.Substring(run.Text.IndexOf("> click ButtonChest")), "solitaire_coin_change"));
        }
    }

    [Fact]
    public void WithoutNetworkAVideoRequestOnlyToasts() {
        // Both the network and the video fill are off, so neither a video nor a load-fail dialog
        // can appear.
        using (Launcher player = WithHost(host => { host["network"] = false; host["ads"]["video_fill"] = false; })) {
            // The magic stick is used once through Ok on 5C; on the second use the video is asked
            // for instead.
            Session run = player.Launch(false, Play.TakeReward,
                "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Ok", "wait 0.5", "tap sprite:5C", "wait 3",
                "click ButtonMagicStick", "wait 1", "click DialogUseMagic(Clone)/Video", "wait 16", "dump ForegroundCanvas");
            string video = run.After("click DialogUseMagic(Clone)/Video");
            Assert.Contains("[host] toast No videos, connect your device to 3G or Wi-Fi", video);
            Assert.Contains("solitaire_video_nonetwork obj= entrance=1", video);
            Assert.DoesNotContain("DialogRequestRewardVideo", run.Text);
            Assert.DoesNotContain("DialogVideoLoadFail", run.Text);
            // After the toast and sixteen seconds, the use-magic dialog is still open.
            Assert.Contains("DialogUseMagic(Clone)", run.After("dump ForegroundCanvas"));
        }
    }

    [Fact]
    public void TheWingBoxCrossesAtTwoMinutesAndItsVideoGivesAWildCard() {
        using (Launcher player = new Launcher()) {
            // Waiting 119 and then 1 more second places the checks on either side of two minutes
            // after the tap.
            Session run = player.Launch(true, Play.TakeReward, "tap sprite:KC", "wait 119", "wait 1",
                "click WingBox/Button", "wait 1", "click DialogUseMagic(Clone)/Video", "wait 1", "click ButtonMagicStick", "wait 1",
                "click DialogUseMagic(Clone)/Cancel", "wait 1", NewGame, "click ButtonDraw", "wait 120", "wait 6");
            // At 119 seconds there is no wing box yet.
            Assert.DoesNotContain("WingBox", run.After("wait 119"));
            Assert.Contains("+ UI/WingBox/Button (-5.40, 4.00) sprite=wing_box [button]", run.After("wait 1", 2));
            Assert.Contains("\"WATCH A SHORT VIDEO TO GET A FREE WILD CARD.\"", run.After("click WingBox/Button"));
            // Opening the box offers a wild card for a video, and watching it plays exactly once
            // and removes the box.
            string video = run.After("click DialogUseMagic(Clone)/Video");
            Assert.Equal(1, Count(video, @"\[host\] rewarded video played"));
            Assert.Contains("video_trigger_show obj= tab=0 entrance=4", video);
            Assert.Contains("- UI/WingBox (-5.40, 4.00)", video);
            // Cancelling out of the stick dialog leaves the wild card count reading 2.
            Assert.Contains("DialogUseMagic(Clone)/Count (0.00, 0.00) \"2\"", run.After("click ButtonMagicStick"));

            // After a new game and a draw the box appears again within 120 seconds, and during the
            // following six-second wait it leaves and logs its show event.
            Assert.Contains("+ UI/WingBox (-5.40, 4.00)", run.After("wait 120"));
            string crossed = run.After("wait 6", 1);
            Assert.Contains("- UI/WingBox (-5.40, 4.00)", crossed);
            Assert.Contains("solitaire_flybox_show", crossed);
        }
    }
}
