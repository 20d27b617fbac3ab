// The event campaign (Activity and Resources/Config/activity): its summary, game-menu asset, chest tag, pack
// and window, each played through scene Main.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test launches the game through a Launcher and reads the campaign config from the
/// repository's Resources folder.
/// </summary>
public class CampaignTests {
    /// <summary>With every winnable backdrop owned, the chest's four cards are all coins.</summary>
    const string BackdropsOwned = "{\"strings\":{\"owned_items\":\"2000001:1,2000002:1,2000003:1\"}}";

    /// <summary>Wins preset deal 0 and opens the chest up to the first card.</summary>
    static readonly string WinAndOpenChest = string.Join("\n", Play.Moves(Play.ToLastStockCard + " " + Play.ToWin),
        "click ButtonSkipCelebrate", "wait 3", "click ButtonGetReward", "wait 1", "dump PanelReward", "click ButtonChest", "wait 3",
        "click PanelDrawReward/DrawRewardCard/Card1/Back");

    static string Config {
        get { return Path.Combine(Launcher.Root, "Assets", "Resources", "Config", "activity.json"); }
    }

    /// <summary>
    /// The expected countdown uses whole days and leftover hours from the local now; for example, 3
    /// days, 5 hours and 40 minutes left gives "Remaining: 3 days 5 hours".
    /// </summary>
    static string Remaining(DateTime end) {
        TimeSpan left = end - DateTime.Now;
        return string.Format("\"Remaining: {0} days {1} hours\"", left.Days, left.Hours);
    }

    /// <summary>
    /// The coin amount comes from the first solitaire_coin_change after the first chest card is
    /// turned; with no match the group is empty and int.Parse throws.
    /// </summary>
    static int ChestCoins(Session run) {
        return int.Parse(Regex.Match(run.After("click PanelDrawReward/DrawRewardCard/Card1/Back"), @"solitaire_coin_change obj=(\d+)").Groups[1].Value);
    }

    [Fact]
    public void TheSummaryShowsOnceAfterTheDealWithTheTimeToTheEnd() {
        // The end date is taken from the same config the game reads, and it is parsed as local
        // time.
        DateTime end = DateTime.Parse((string)JsonNode.Parse(File.ReadAllText(Config))["end"]);
        using (Launcher player = new Launcher()) {
            // The text is computed both before and after the run, so crossing an hour boundary
            // mid-run still matches one of them.
            string before = Remaining(end);
            // The draw reward is taken, the summary is dumped and closed, and then a new game is
            // started and the dialogs are dumped.
            Session run = player.Launch(true, "wait 3", "click DrawRewardCard/Card1/Back", "wait 6", "click DrawRewardCard/Button",
                "wait 1", "dump ActivitySummary(Clone)", "click ActivitySummary(Clone)/Close",
                "wait 1", "click ButtonGame", "wait 1", "click ButtonNew", "wait 4", "dump DialogManager");
            string summary = run.After("dump ActivitySummary(Clone)");
            Assert.True(summary.Contains(before) || summary.Contains(Remaining(end)), summary);
            Assert.Contains("ButtonPack", summary);
            // The new deal is logged, and the final dump shows that the summary did not return
            // with it.
            Assert.Contains("deal used time", run.After("wait 4"));
            Assert.DoesNotContain("ActivitySummary", run.After("dump DialogManager"));
        }
    }

    [Fact]
    public void TheGameMenuShowsTheCampaignAssetInPlaceOfThePromotion() {
        using (Launcher player = new Launcher()) {
            Session run = player.Launch(true, Play.TakeReward, "click ButtonGame", "wait 1", "dump DialogGameMenu(Clone)");
            // The leading spaces are part of the match, so the campaign asset must appear at that
            // indentation in the game menu dump.
            Assert.Contains("    ActivityGameMenu(Clone) (0.00, 0.00) [button]", run.After("dump DialogGameMenu(Clone)"));
        }
    }

    [Fact]
    public void AWinShowsTheChestTagAndMultipliesTheChestCoins() {
        using (Launcher player = new Launcher()) {
            // Owning every winnable backdrop makes the first chest card a coin card.
            player.SavePrefs(BackdropsOwned);
            Session run = player.Launch(false, Play.TakeReward, WinAndOpenChest);
            Assert.Contains("ActivityChestTag(Clone) (0.00, 0.00) sprite=activity_chest_tag", run.After("dump PanelReward"));
            // Coin cards hold 20, 50, 100 or 200; coin_times is 3.
            Assert.Contains(ChestCoins(run), new[] { 60, 150, 300, 600 });
        }
    }

    [Fact]
    public void OutsideTheWindowNothingOfTheCampaignShows() {
        // A GUID-named root keeps the copied tree apart from the repository and from other runs.
        string root = Path.Combine(Path.GetTempPath(), "solitaire-root-" + Guid.NewGuid().ToString("N"));
        try {
            // Assets and stubs/Android are copied with their relative paths, so the config can be
            // edited without touching the repository.
            foreach (string dir in new[] { "Assets", Path.Combine("stubs", "Android") }) {
                foreach (string file in Directory.GetFiles(Path.Combine(Launcher.Root, dir), "*", SearchOption.AllDirectories)) {
                    string to = Path.Combine(root, Path.GetRelativePath(Launcher.Root, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(file, to);
                }
            }
            JsonNode config = JsonNode.Parse(File.ReadAllText(Config));
            // The window runs from thirty days ago to today's date, with no time of day, and the
            // test expects this run to fall outside it.
            config["start"] = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd");
            config["end"] = DateTime.Today.ToString("yyyy-MM-dd");
            File.WriteAllText(Path.Combine(root, "Assets", "Resources", "Config", "activity.json"), config.ToJsonString());
            using (Launcher player = new Launcher()) {
                // SOLITAIRE_ROOT points the launched game at the copied tree and its edited
                // config.
                player.Variables["SOLITAIRE_ROOT"] = root;
                player.SavePrefs(BackdropsOwned);
                Session run = player.Launch(false, Play.TakeReward, "dump DialogManager", "click ButtonGame", "wait 1", "dump DialogGameMenu(Clone)",
                    "click DialogGameMenu(Clone)/Close", "wait 1", WinAndOpenChest);
                Assert.DoesNotContain("ActivitySummary", run.After("dump DialogManager"));
                Assert.Contains("MainFrame", run.After("dump DialogGameMenu(Clone)"));
                Assert.DoesNotContain("ActivityGameMenu", run.After("dump DialogGameMenu(Clone)"));
                Assert.DoesNotContain("ActivityChestTag", run.After("dump PanelReward"));
                // Base coin values only, since no campaign multiplier applies here.
                Assert.Contains(ChestCoins(run), new[] { 20, 50, 100, 200 });
            }
        } finally {
            // The copied tree is deleted even when an assertion fails.
            Directory.Delete(root, true);
        }
    }
}

/// <summary>
/// The pack's purchase needs the test's own call to the billing stand-in, so these run the game in this
/// process: scene Main once, on a data folder of its own.
/// </summary>
[Collection("HostSettings")]
public class CampaignPackTests : IClassFixture<CampaignPackTests.Game> {
    /// <summary>
    /// Built once for the class, the fixture sets the data folder, loads Main, runs the startup
    /// frames and takes the draw reward, so the campaign summary is open; both tests then share
    /// this one game state.
    /// </summary>
    public sealed class Game : IDisposable {
        readonly string data = Path.Combine(Path.GetTempPath(), "solitaire-test-" + Guid.NewGuid().ToString("N"));

        public Game() {
            // The data folder is set before the scene loads, so the game reads it from the first
            // frame.
            Environment.SetEnvironmentVariable("SOLITAIRE_DATA", this.data);
            UnityEngine.Debug.logSink = null;
            SceneManager.LoadScene("Main");
            EngineLoop.RunFrames(5);
            Driver.Wait(3);
            Driver.Click("DrawRewardCard/Card1/Back");
            Driver.Wait(6);
            Driver.Click("DrawRewardCard/Button");
            Driver.Wait(1);
        }

        /// <summary>
        /// The engine is cleared before the data folder is deleted.
        /// </summary>
        public void Dispose() {
            Launcher.ClearEngine();
            Directory.Delete(this.data, true);
        }
    }

    [Fact]
    public void ThePackGoesUnpaidAndOnceBoughtGrantsItsRewardsAndShutsItsOffer() {
        // The countdown is blanked, and a quarter-second wait must refill it, which shows it
        // updates on its own.
        Text countdown = GameObject.Find("ActivitySummary(Clone)/Countdown").GetComponent<Text>();
        countdown.text = "";
        Driver.Wait(0.25f);
        Assert.StartsWith("Remaining: ", countdown.text);

        // Coins are recorded before the taps, as a baseline for the reward.
        int coins = ResourceController.GetInstance().coins;
        // Tapping twice tests that a double tap still yields only one grant.
        Driver.Click("ActivitySummary(Clone)/ButtonPack");
        Driver.Click("ActivitySummary(Clone)/ButtonPack");
        Driver.Wait(1);
        // Nothing is granted until the store reports a purchase: no coins, no item 2000004 and no
        // mutex entry.
        Assert.Equal(coins, ResourceController.GetInstance().coins);
        Assert.Equal(0, OwnedItems.GetInstance().GetOwnedCount(2000004));
        Assert.DoesNotContain("holiday_pack", Prefs.Instance.GetString("activity_mutexs"));
        // While the pack is unpaid, the offer still passes the game menu's precheck.
        Assert.True(Activity.PrecheckGameMenu());

        // Two taps, one purchase: the rewards come once.
        IapManager.MarkPurchasedForTest("holiday_pack");
        // A one-second wait after the purchase is marked lets the grant happen.
        Driver.Wait(1);
        // The grant is 1000 coins and one 2000004, and holiday_pack is recorded once in
        // activity_mutexs.
        Assert.Equal(coins + 1000, ResourceController.GetInstance().coins);
        Assert.Equal(1, OwnedItems.GetInstance().GetOwnedCount(2000004));
        Assert.Single(Regex.Matches(Prefs.Instance.GetString("activity_mutexs"), "holiday_pack"));
        Assert.Contains("DialogGotCoins(Clone)", Driver.Dump("DialogManager"));
        // Once bought, the offer fails the precheck and is dropped from the game menu.
        Assert.False(Activity.PrecheckGameMenu());
        Driver.Click("ButtonGame");
        Driver.Wait(1);
        Assert.DoesNotContain("ActivityGameMenu", Driver.Dump("DialogGameMenu(Clone)"));
    }

    [Fact]
    public void PrecheckerRunsTheNamedCheckNegatesANotAndRefusesUnknownNames() {
        // The check parses inline JSON and runs the named function through Prechecker.
        Func<string, bool> check = json => Prechecker.RunCheck(JSON.Parse(json));
        // A Not prefix negates the named check, and NotNot negates it twice; an unknown name
        // yields false.
        Assert.True(check("{\"function\":\"AlwaysTrue\"}"));
        Assert.False(check("{\"function\":\"NotAlwaysTrue\"}"));
        Assert.True(check("{\"function\":\"NotNotAlwaysTrue\"}"));
        Assert.False(check("{\"function\":\"SometimesTrue\"}"));

        // Owning theme 2000002 sets up the ItemsNotBought cases below; it is reset at the end
        // because the fixture's state is shared.
        OwnedItems.GetInstance().SetOwnedCount(2000002, 1);
        // An empty item list counts as not bought.
        Assert.True(check("{\"function\":\"ItemsNotBought\",\"params\":{\"items\":[]}}"));
        Assert.True(check("{\"function\":\"ItemsNotBought\",\"params\":{\"items\":[{\"category\":\"theme\",\"id\":2000003}]}}"));
        Assert.False(check("{\"function\":\"ItemsNotBought\",\"params\":{\"items\":[{\"category\":\"theme\",\"id\":2000003},{\"category\":\"theme\",\"id\":2000002}]}}"));
        // The same id under category coin does not count as bought.
        Assert.True(check("{\"function\":\"ItemsNotBought\",\"params\":{\"items\":[{\"category\":\"coin\",\"id\":2000002}]}}"));

        // The mutex list is saved and restored around these cases, since the other test reads it
        // in the same game.
        string mutexes = Prefs.Instance.GetString("activity_mutexs");
        Prefs.Instance.SetString("activity_mutexs", "winter_pack,spring_pack");
        Assert.True(check("{\"function\":\"ActivityMutexAvailable\",\"params\":[]}"));
        // Names are compared whole, so "pack" matches neither listed entry; one shared name is
        // enough to fail.
        Assert.True(check("{\"function\":\"ActivityMutexAvailable\",\"params\":[\"summer_pack\",\"pack\"]}"));
        Assert.False(check("{\"function\":\"ActivityMutexAvailable\",\"params\":[\"summer_pack\",\"spring_pack\"]}"));
        Prefs.Instance.SetString("activity_mutexs", mutexes);
        OwnedItems.GetInstance().SetOwnedCount(2000002, 0);
    }
}
