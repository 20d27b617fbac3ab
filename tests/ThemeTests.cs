// Themes, the theme store, coins and rewards: one test a job through scene Main, then the rules they rest on.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

public class ThemeTests {
    /// <summary>
    /// Path of the picker's item list: each dump of it prints one "ItemNNNNNNN" line per item with
    /// Thumb, Text, Price and optional Owned/Selected children.
    /// </summary>
    const string Items = "DialogPickTheme(Clone)/Items";

    /// <summary>The saved values of a player who had today's daily reward, with coins and owned items.</summary>
    static string Today(int coins, string owned = "") {
        // The owned string is placed raw inside a JSON string, so it is written as "id:1" pairs
        // without quotes; with the default "" the player owns nothing beyond the game's defaults.
        return "{\"ints\":{\"log_t\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"coins\":" + coins
            + "},\"strings\":{\"owned_items\":\"" + owned + "\"}}";
    }

    /// <summary>A new player wins preset deal 0, opens the chest and draws the card, and the next game is dealt.</summary>
    static string[] WinAndDraw(string card) {
        // The steps run in this order so that "dump PanelDrawReward" still shows the drawn card
        // before the new deal replaces the panel; "click ButtonNewGame" is followed by "wait 6",
        // and one test relies on that to splice steps in after it.
        return new[] { Play.TakeReward, Play.Moves(Play.ToLastStockCard + " " + Play.ToWin), "wait 1",
            "click ButtonSkipCelebrate", "click ButtonGetReward", "wait 1", "click ButtonChest", "wait 4",
            "click PanelDrawReward/DrawRewardCard/" + card + "/Back", "wait 6", "dump PanelDrawReward", "click ButtonNewGame", "wait 6" };
    }

    [Fact]
    public void TheStoreListsArriveAtLaunchAndEachThumbnailIsDownloadedOnce() {
        // Both launches in a test share one Launcher, so anything saved by the first launch is
        // what the second one starts from.
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Today(0));
            // The same command list is reused for both launches, so the two sessions differ only
            // in what the first launch left behind.
            string[] open = { "click ButtonThemes", "click TabBackdrop", "wait 1", "dump " + Items };
            Session first = player.Launch(false, open);
            // The four lists arrive during the launch, before the first command.
            Assert.Equal(4, Regex.Matches(first.Text.Substring(0, first.Text.IndexOf("> click ButtonThemes")), "GetThemeBeanResult").Count);
            // The picker is told when the thumbnail arrives.
            Assert.Contains("Item2000004/Thumb (0.00, 0.00)\n", first.After("click TabBackdrop"));
            // The first "wait 1" is the step during which the thumbnail download finishes and is
            // logged with its item id and tab.
            Assert.Contains("solitaire_background_preview obj= entrance=2000004 tab=1", first.After("wait 1"));
            // A downloaded thumbnail has no asset name, so its texture prints as a number,
            // possibly negative, where bundled ones print a name such as "desk".
            Assert.Matches(@"\+ \S+Item2000004/Thumb \(0.00, 0.00\) texture=-?\d+", first.After("wait 1"));

            Session second = player.Launch(false, open);
            // No "_preview" event anywhere in the second launch means the thumbnail was not
            // fetched again, yet the next assertion finds it in place at dump time.
            Assert.DoesNotContain("_preview", second.Text);
            Assert.Matches(@"Item2000004 \(0.00, 0.00\) \[button\]\n +Thumb \(0.00, 0.00\) texture=-?\d+", second.After("dump " + Items));
        }
    }

    [Fact]
    public void ThePickerListsEachTypeWithThumbnailsAndOwnedAndSelectedMarks() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Today(0, "2000002:1"));
            // The four dumps of the item list are read back by index: 0 is the tab the picker
            // opens on, then 1 backdrops, 2 card faces, 3 card backs.
            Session run = player.Launch(false, "click ButtonThemes", "wait 1", "dump " + Items, "click TabBackdrop", "wait 1",
                "dump " + Items, "click TabCardFace", "dump " + Items, "click TabCardBack", "wait 1", "dump " + Items);
            Assert.Contains("Item1000000 (0.00, 0.00) [button]\n    Thumb (0.00, 0.00) texture=thumb\n    Text (0.00, 0.00) \"1000000\"\n"
                + "    Price (0.00, 0.00) \"\"\n    Owned (0.00, 0.00) sprite=mark_owned\n    Selected (0.00, 0.00) sprite=mark_selected",
                run.After("dump " + Items));
            string backdrops = run.After("dump " + Items, 1);
            // 2000001 is disabled and marked LOCKED with an empty price, while 2000002 shows Owned
            // only because the saved owned_items lists it.
            Assert.Contains("Item2000001 (0.00, 0.00) [button disabled]\n    Thumb (0.00, 0.00) texture=desk\n    Text (0.00, 0.00) \"2000001 LOCKED\"\n"
                + "    Price (0.00, 0.00) \"\"\n  Item2000002 (0.00, 0.00) [button]\n    Thumb (0.00, 0.00) texture=desk\n"
                + "    Text (0.00, 0.00) \"2000002\"\n    Price (0.00, 0.00) \"\"\n    Owned (0.00, 0.00) sprite=mark_owned\n  Item2000003", backdrops);
            // Without Multiline, "$" matches only at the end of the dump, so the 500-coin price
            // line must be the last one: 2000004 is the last backdrop and has no Owned or Selected
            // child.
            Assert.Matches(@"Item2000004 \(0.00, 0.00\) \[button\]\n +Thumb \(0.00, 0.00\) texture=-?\d+\n +Text \(0.00, 0.00\) ""2000004""\n"
                + @" +Price \(0.00, 0.00\) ""500 COINS""$", backdrops);
            // Items are indented two spaces under Items, so the absence of "\n  Item" means the
            // card-face tab lists nothing.
            Assert.DoesNotContain("\n  Item", run.After("dump " + Items, 2));
            Assert.Matches(@"Item4000001 \(0.00, 0.00\) \[button\]\n +Thumb \(0.00, 0.00\) texture=-?\d+\n +Text \(0.00, 0.00\) ""4000001""\n"
                + @" +Price \(0.00, 0.00\) ""300 COINS""$", run.After("dump " + Items, 3));
        }
    }

    [Fact]
    public void PickingAnOwnedItemAppliesItAndTheChoiceIsThereAtTheNextLaunch() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Today(0, "2000002:1"));
            Session run = player.Launch(false, "dump Backdrop", "click ButtonThemes", "click TabBackdrop", "click Item2000002", "wait 1",
                "dump Backdrop", "dump DialogManager");
            Assert.Contains("Backdrop (0.00, 0.00) sprite=desk", run.After("dump Backdrop"));
            Assert.Contains("Backdrop (0.00, 0.00) sprite=beach", run.After("dump Backdrop", 1));
            // Picking an owned item closes the picker.
            Assert.DoesNotContain("DialogPickTheme", run.After("dump DialogManager"));

            Session next = player.Launch(false, "dump Backdrop", "click ButtonThemes", "click TabBackdrop", "dump " + Items,
                "click TabMainTheme", "click Item1000000", "wait 1", "dump Backdrop");
            Assert.Contains("Backdrop (0.00, 0.00) sprite=beach", next.After("dump Backdrop"));
            // Owned followed by Selected just before Item2000003 shows that the reopened picker
            // marks 2000002 as the current backdrop.
            Assert.Contains("Owned (0.00, 0.00) sprite=mark_owned\n    Selected (0.00, 0.00) sprite=mark_selected\n  Item2000003", next.After("dump " + Items));
            // A main theme brings its own backdrop back.
            Assert.Contains("Backdrop (0.00, 0.00) sprite=desk", next.After("dump Backdrop", 1));
        }
    }

    [Fact]
    public void AStoreItemIsDownloadedWithItsProgressShownThenApplied() {
        using (Launcher player = new Launcher()) {
            // The card back is already owned and the player has no coins, so clicking it can only
            // download and apply, never buy.
            player.SavePrefs(Today(0, "4000001:1"));
            // "wait 0.2" stops partway through the download so the progress dialog can be dumped
            // while it is still open.
            Session run = player.Launch(false, "click ButtonThemes", "click TabCardBack", "click Item4000001", "wait 0.2",
                "dump DialogDownloadProgress(Clone)", "wait 1", "dump Board", "dump DialogManager");
            Assert.Contains("DialogDownloadProgress(Clone)/Progress (0.00, 0.00) \"3%\"", run.After("click Item4000001"));
            Assert.Contains("Progress (0.00, 0.00) \"43%\"", run.After("dump DialogDownloadProgress(Clone)"));
            Assert.Contains("sprite=blue_waves", run.After("dump Board"));
            Assert.DoesNotContain("sprite=back", run.After("dump Board"));
            // Removing the word DialogManager first means any remaining "Dialog" would be an open
            // dialog; after a successful apply none are left, not even the picker.
            Assert.DoesNotContain("Dialog", run.After("dump DialogManager").Replace("DialogManager", ""));
        }
        using (Launcher player = new Launcher()) {
            // The bundle's server does not answer: the download ends in its error path and nothing is applied.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 makes the system choose a free port; the listener is stopped before the
            // launch, so the download URL points at a port that refuses connections.
            closed.Start();
            player.Host["store"]["cardback"]["list_all"]["contents"][0]["contentInfo"]["downurl"] =
                "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/bundles/4000001";
            closed.Stop();
            player.SavePrefs(Today(0, "4000001:1"));
            Session run = player.Launch(false, "click ButtonThemes", "click TabCardBack", "click Item4000001", "wait 1",
                "dump Board", "dump DialogManager");
            Assert.Contains("[AssetBundleUtils] -> download of 4000001 failed: -1", run.After("wait 1"));
            // The trailing newline makes "back" match only as the whole sprite name, so the
            // default card back is still on the board.
            Assert.Contains("sprite=back\n", run.After("dump Board"));
            Assert.DoesNotContain("sprite=blue_waves", run.Text);
            Assert.DoesNotContain("DialogDownloadProgress", run.After("dump DialogManager"));
            // Unlike the successful case, the failed download closes only the progress dialog and
            // leaves the picker open.
            Assert.Contains("DialogPickTheme(Clone)", run.After("dump DialogManager"));
        }
    }

    [Fact]
    public void AnItemWithACoinPriceIsBoughtWhenTheCoinsAreEnoughAndStaysOwned() {
        using (Launcher player = new Launcher()) {
            // 600 coins against a 500-coin price: the purchase logs a change of -500 and a total
            // of 600 - 500 = 100.
            player.SavePrefs(Today(600));
            Session run = player.Launch(false, "click ButtonThemes", "click TabBackdrop", "click Item2000004", "wait 1", "dump Backdrop");
            string bought = run.After("click Item2000004");
            Assert.Contains("solitaire_coin_change obj=-500 entrance= tab=4", bought);
            Assert.Contains("solitaire_coin_total obj=100 entrance= tab=4", bought);
            Assert.Contains("Coins (0.00, 0.00) \"100\"", bought);
            Assert.Contains("Backdrop (0.00, 0.00) sprite=meadow", run.After("dump Backdrop"));

            Session next = player.Launch(false, "dump Backdrop", "click ButtonThemes", "click TabBackdrop", "dump DialogPickTheme(Clone)");
            Assert.Contains("Backdrop (0.00, 0.00) sprite=meadow", next.After("dump Backdrop"));
            string picker = next.After("dump DialogPickTheme(Clone)");
            Assert.Contains("Coins (0.00, 0.00) \"100\"", picker);
            // Each ".*\n" skips one line (Thumb, then Text) because "." does not match a newline;
            // after purchase the price is empty and the item is both owned and selected.
            Assert.Matches(@"Item2000004 \(0.00, 0.00\) \[button\]\n.*\n.*\n +Price \(0.00, 0.00\) """"\n +Owned \(0.00, 0.00\) sprite=mark_owned\n +Selected", picker);
        }
    }

    [Fact]
    public void AWinAtAWinnableCountAwardsItsBackdropAfterTheNextDealAndUseAppliesIt() {
        using (Launcher player = new Launcher()) {
            // The abtest value lists the win counts that award a backdrop; the new player's first
            // win is counted against it.
            player.Host["abtest"]["winnable_backdrops"] = "1,5,9";
            // The picker shows the backdrops during the deal: the award's Use then finds the count at zero.
            Session run = player.Launch(true, string.Join("\n", WinAndDraw("Card2")).Replace("ButtonNewGame\n",
                "ButtonNewGame\nclick ButtonThemes\nclick TabBackdrop\nclick DialogPickTheme(Clone)/Close\n"), "dump DialogAwardItem(Clone)",
                "click DialogAwardItem(Clone)/PanelUse/ButtonUse", "wait 1", "dump Backdrop");
            Assert.Contains("solitaire_background_unlock obj= entrance=2 tab=1", run.Text);
            // Everything before the new-game click is free of the award dialog, so the award
            // appears only once the next game is dealt.
            Assert.DoesNotContain("DialogAwardItem", run.Text.Substring(0, run.Text.IndexOf("> click ButtonNewGame")));
            string award = run.After("dump DialogAwardItem(Clone)");
            Assert.Contains("Content (0.00, 0.00) \"YOU GOT A NEW BACKGROUND.\"", award);
            Assert.Contains("Image (0.00, 0.00) texture=desk", award);
            Assert.Contains("ButtonCancel", award);
            Assert.Contains("Backdrop (0.00, 0.00) sprite=forest", run.After("dump Backdrop"));
            // The count is read from the saved preferences file in the player's data folder, so
            // the zero reached during the deal was also written to disk.
            Assert.Contains("\"unseen_new_backdrop_count\": 0,", File.ReadAllText(Path.Combine(player.Data, "playerprefs.json")));
        }
    }

    [Fact]
    public void TheRedDotsShowNewStoreItemsAndClearOnceThePickerHasShownThem() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Today(0));
            Session first = player.Launch(false, "dump UI/MenuBar", "click ButtonThemes", "wait 1", "dump DialogPickTheme(Clone)",
                "click TabBackdrop", "click TabCardBack", "dump DialogPickTheme(Clone)", "dump UI/MenuBar");
            // Before the picker is opened, the menu bar's theme button carries a red dot for new
            // store items.
            Assert.Contains("RedDot", first.After("dump UI/MenuBar"));
            string tabs = first.After("dump DialogPickTheme(Clone)");
            Assert.Contains("TabBackdrop (0.00, 0.00) [button]\n    RedDot", tabs);
            // TabMainTheme is followed directly by TabCardFace, so the main-theme tab has no dot
            // while the card-face tab has one.
            Assert.Contains("TabMainTheme (0.00, 0.00) [button]\n  TabCardFace (0.00, 0.00) [button]\n    RedDot", tabs);
            Assert.Contains("TabCardBack (0.00, 0.00) [button]\n    RedDot", tabs);
            // Opening the backdrop tab removes the menu bar's dot at once, before the card-back
            // tab has been visited.
            Assert.Contains("- UI/MenuBar/ButtonThemes/RedDot", first.After("click TabBackdrop"));
            tabs = first.After("dump DialogPickTheme(Clone)", 1);
            // Stripping the red_dot sprite suffix lets the tab lines be compared by name alone:
            // after backdrops and card backs were shown, only the card-face tab keeps its dot.
            Assert.Contains("TabBackdrop (0.00, 0.00) [button]\n  TabMainTheme (0.00, 0.00) [button]\n  TabCardFace (0.00, 0.00) [button]\n    RedDot\n", tabs.Replace(" (0.00, 0.00) sprite=red_dot", ""));
            Assert.Contains("TabCardBack (0.00, 0.00) [button]\n  Items", tabs);
            Assert.DoesNotContain("RedDot", first.After("dump UI/MenuBar", 1));

            Session second = player.Launch(false, "dump UI/MenuBar");
            // The cleared dots stay cleared at the next launch.
            Assert.DoesNotContain("RedDot", second.Text);
        }
    }

    [Fact]
    public void ABackdropDrawnFromTheChestIsOwnedAndUsableInThePicker() {
        // No saved preferences: the player starts new, as the preset deal in WinAndDraw expects.
        using (Launcher player = new Launcher()) {
            Session run = player.Launch(true, string.Join("\n", WinAndDraw("Card1")), "click ButtonThemes", "click TabBackdrop",
                "dump " + Items, "click Item2000003", "wait 1", "dump Backdrop");
            Assert.Contains("Text (0.00, 200.00) \"NEW BACKDROP\"", run.After("dump PanelDrawReward"));
            Assert.Contains("solitaire_background_unlock obj= entrance=3 tab=3", run.Text);
            // After the draw, 2000003 is an enabled, owned item with an empty price, where a new
            // player would not have it owned.
            Assert.Contains("Item2000003 (0.00, 0.00) [button]\n    Thumb (0.00, 0.00) texture=desk\n    Text (0.00, 0.00) \"2000003\"\n"
                + "    Price (0.00, 0.00) \"\"\n    Owned", run.After("dump " + Items));
            Assert.Contains("Backdrop (0.00, 0.00) sprite=night", run.After("dump Backdrop"));
        }
    }

    [Fact]
    public void TooFewCoinsOpenTheCoinShopWhoseUnpaidPacksAddNoCoins() {
        using (Launcher player = new Launcher()) {
            // 400 coins is 100 short of the 500-coin price, so the click leads to the coin shop
            // instead of a purchase.
            player.SavePrefs(Today(400));
            Session run = player.Launch(false, "click ButtonThemes", "click TabBackdrop", "click Item2000004", "wait 1",
                "dump DialogManager", "click ButtonBigPack", "wait 1", "click DialogBigPack(Clone)/Close", "wait 1", "dump DialogPickTheme(Clone)");
            Assert.Contains("solitaire_coin obj= entrance=2 tab=0", run.After("click Item2000004"));
            Assert.Contains("DialogBigPack(Clone)", run.After("dump DialogManager"));
            Assert.Contains("[IapManager] purchase 2: not purchased", run.After("click ButtonBigPack"));
            // No coin change is logged anywhere in the run, so the unpaid pack added nothing and
            // the price was never taken.
            Assert.DoesNotContain("solitaire_coin_change", run.Text);
            string picker = run.After("dump DialogPickTheme(Clone)");
            Assert.Contains("Coins (0.00, 0.00) \"400\"", picker);
            Assert.Contains("Price (0.00, 0.00) \"500 COINS\"", picker);
            Assert.DoesNotContain("sprite=mark_owned", picker);
        }
    }

    [Fact]
    public void AnItemIsBoughtOnceAndACancelledDownloadAppliesNothing() {
        using (Launcher player = new Launcher()) {
            // 1000 coins against a 300-coin price leaves a total of 1000 - 300 = 700 after the
            // first click.
            player.SavePrefs(Today(1000));
            Session run = player.Launch(false, "click ButtonThemes", "click TabCardBack", "click Item4000001", "wait 0.2",
                "click DialogDownloadProgress(Clone)/Cancel", "wait 1", "dump Board", "dump " + Items,
                "click Item4000001", "wait 1", "dump Board");
            Assert.Contains("solitaire_coin_total obj=700 ", run.After("click Item4000001"));
            Assert.Contains("sprite=back\n", run.After("dump Board"));
            Assert.DoesNotContain("sprite=blue_waves", run.After("dump Board"));
            Assert.Contains("Owned (0.00, 0.00) sprite=mark_owned", run.After("dump " + Items));
            // Exactly one coin change over both clicks: the second click on the already-owned item
            // downloads it again without charging.
            Assert.Single(Regex.Matches(run.Text, "solitaire_coin_change"));
            // The second Board dump follows the repeated click and shows the card back applied
            // this time.
            Assert.Contains("sprite=blue_waves", run.After("dump Board", 1));
        }
    }

    [Fact]
    public void CancellingTheAwardKeepsItOwnedAndItsUnseenCountClearsInThePicker() {
        using (Launcher player = new Launcher()) {
            player.Host["abtest"]["winnable_backdrops"] = "1,5,9";
            Session run = player.Launch(true, string.Join("\n", WinAndDraw("Card2")), "click DialogAwardItem(Clone)/PanelUse/ButtonCancel",
                "wait 1", "dump Backdrop", "dump UI/MenuBar", "click ButtonThemes", "click TabBackdrop", "dump " + Items, "dump UI/MenuBar");
            // The chest card of 100 coins, tripled by the event campaign.
            Assert.Contains("solitaire_coin_total obj=400 entrance= tab=2", run.After("click PanelDrawReward/DrawRewardCard/Card2/Back"));
            // Cancelling the award leaves the current backdrop unchanged.
            Assert.Contains("Backdrop (0.00, 0.00) sprite=desk", run.After("dump Backdrop"));
            Assert.Contains("RedDot", run.After("dump UI/MenuBar"));
            // 2000001, which the picker shows locked to a player who has not won it, is now an
            // enabled, owned item.
            Assert.Contains("Item2000001 (0.00, 0.00) [button]\n    Thumb (0.00, 0.00) texture=desk\n    Text (0.00, 0.00) \"2000001\"\n"
                + "    Price (0.00, 0.00) \"\"\n    Owned", run.After("dump " + Items));
            // Once the picker has shown the backdrop list, the unseen count is cleared and the
            // menu bar dot goes away.
            Assert.DoesNotContain("RedDot", run.After("dump UI/MenuBar", 1));
        }
    }
}
