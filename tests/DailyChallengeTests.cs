// The daily challenge: the bubble, the calendar, the day's deal, winning and leaving it, and the chests, each
// played through scene Main as the start builds it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class DailyChallengeTests {
    const string Calendar = "DialogDailyChallenge(Clone)";
    const string OpenCalendar = "click ButtonGame\nwait 1\nclick ButtonDailyChallenge\nwait 1";
    const string Win = "wait 2\nclick ButtonSkipCelebrate\nwait 1\nclick ButtonGetReward\nwait 1\nclick PanelReward/ButtonComplete\nwait 3";

    /// <summary>
    /// Read once, when the class is first used, as the local date; every day number, month label
    /// and yyyymmdd key in these tests is derived from it.
    /// </summary>
    static readonly DateTime Today = DateTime.Now.Date;
    /// <summary>
    /// Used as the upper bound for future days and to tell when no future day exists.
    /// </summary>
    static readonly int DaysInMonth = DateTime.DaysInMonth(Today.Year, Today.Month);

    /// <summary>Saved values of a player who took today's login reward, with the given won days of this month.</summary>
    static string Prefs(string ints, params int[] wonDays) {
        // Each won day is stored as the integer Year*10000 + Month*100 + day, so day 3 of month 7
        // of year Y becomes Y0703; several days are joined with commas, and no days give an empty
        // string.
        string days = string.Join(",", wonDays.Select(d => (Today.Year * 10000 + Today.Month * 100 + d).ToString()));
        // The ints text is spliced in raw after the log_t value, so it must be empty or begin with
        // a comma, as in ",\"game_mode\":5".
        return "{\"ints\":{\"log_t\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ints + "},\"strings\":{\"daily_challenge_records\":\""
            + days + "\"}}";
    }

    /// <summary>
    /// Picks the day in the calendar and presses Play; the 4 second wait lets the deal finish
    /// before the next command.
    /// </summary>
    static string PlayDay(int day) {
        return "click " + Calendar + "/Days/Day" + day + "\nclick " + Calendar + "/Play\nwait 4";
    }

    /// <summary>
    /// The saved file is written with spaces after colons, which is why the asserts look for "key":
    /// value rather than the compact form Prefs writes.
    /// </summary>
    static string Saved(Launcher player) {
        return File.ReadAllText(Path.Combine(player.Data, "playerprefs.json"));
    }

    /// <summary>The script that wins the deal the log names "game number = N" in <paramref name="dealt"/>, with two recycles.</summary>
    static string WinningMoves(string dealt) {
        // Reads the first "game number = N" in the log, deals N the same way the game does, and
        // solves it with two recycles; on a deal with no winning line Solve returns null and the
        // Replace call throws, failing the test.
        string moves = Solver.Solve(Solver.Deal(int.Parse(Regex.Match(dealt, @"game number = (\d+)").Groups[1].Value)), 2);
        // Each recycle "R" is sent as the draw move "D".
        return Play.Moves(moves.Replace("R", "D")) + "\n" + Win;
    }

    [Fact]
    public void TheBubbleShowsOnTheDaysFirstGameForSixSecondsAndOpensTheCalendar() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Prefs(""));
            // Timing: the bubble must still be absent at 9.5 seconds and present one second later;
            // clicking it opens the calendar, and after closing it the bubble is gone within 5
            // seconds.
            Session run = player.Launch(false, "wait 9.5", "wait 1", "click DailyPrompt", "wait 1", "dump DialogManager",
                "click " + Calendar + "/Close", "wait 5", "click ButtonGame", "wait 1", "click ButtonNew", "wait 12");
            Assert.DoesNotContain("DailyPrompt", run.After("wait 9.5"));
            Assert.Contains("+ UI/MenuBar/DailyPrompt (-4.00, -7.60) sprite=daily_prompt [button]", run.After("wait 1"));
            Assert.Contains("solitaire_daily_enter obj= entrance=2", run.After("click DailyPrompt"));
            Assert.Contains(Calendar, run.After("dump DialogManager"));
            Assert.Contains("- UI/MenuBar/DailyPrompt", run.After("wait 5"));
            // A fresh game 12 seconds later shows no bubble again, and only one show event may
            // appear in the whole log.
            Assert.DoesNotContain("DailyPrompt", run.After("wait 12"));
            Assert.Single(Regex.Matches(run.Text, "solitaire_bubbles_show"));
        }
    }

    [Fact]
    public void TheCalendarShowsTheMonthsWonDaysAndChestsAndPlaysThePickedDay() {
        using (Launcher player = new Launcher()) {
            // Day 1 won, three valid tokens and the first chest already taken.
            player.SavePrefs(Prefs(",\"valid_win_token\":3,\"daily_chest_3\":1", 1));
            Session run = player.Launch(false, "wait 3", "click ButtonGame", "wait 1", "dump ButtonDailyChallenge",
                "click ButtonDailyChallenge", "wait 1", "dump " + Calendar, "click " + Calendar + "/Days/Day1",
                "click " + Calendar + "/Play", "wait 4", "click ButtonGame", "wait 1", "dump DialogGameMenu(Clone)");
            Assert.Contains("RedDot", run.After("dump ButtonDailyChallenge"));
            string calendar = run.After("dump " + Calendar);
            // The month label is "MMMM yyyy" in the invariant culture, upper-cased.
            Assert.Contains("Month (0.00, 0.00) \"" + Today.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture).ToUpper(), calendar);
            // A won day carries a Token child directly under its button line.
            Assert.Matches(@"Day1 \(0.00, 0.00\) \[button[^\]]*\]\n\s+Token", calendar);
            // The selected day is shown disabled, and the calendar opens with today selected.
            Assert.Matches(@"Day" + Today.Day + @" \(0.00, 0.00\) \[button disabled\]", calendar);
            for (int day = Today.Day + 1; day <= DaysInMonth; day++) {
                // Each later day is disabled and still shows its number as Text.
                Assert.Matches(@"Day" + day + @" \(0.00, 0.00\) \[button disabled\]\n\s+Text \(0.00, 0.00\) """ + day + @"""\n", calendar);
            }
            // The count comes from valid_win_token (3), not from the single won day in the
            // records.
            Assert.Contains("WonDays (0.00, 0.00) \"3/7\"", calendar);
            Assert.Contains("Head (-50.00, 0.00)", calendar);
            // The taken chest has an Open child, and Head sits at Chest3's x, -50.
            Assert.Contains("Chest3 (-50.00, 0.00) sprite=chest\n      Open", calendar);
            // Chest5 has no Open child: the line after it is already Chest7.
            Assert.Contains("Chest5 (150.00, 0.00) sprite=chest\n    Chest7", calendar);
            // On day 1 the picked day is already the selected one, so reselecting it changes
            // nothing and today's button is never re-enabled.
            if (Today.Day > 1) {
                Assert.Contains("+ DialogManager/ForegroundCanvas/" + Calendar + "/Days/Day" + Today.Day + " (0.00, 0.00) [button]",
                    run.After("click " + Calendar + "/Days/Day1"));
            }
            Assert.Contains("solitaire_game_open obj= entrance=6 tab=5", run.After("click " + Calendar + "/Play"));
            Assert.Contains("ButtonQuitChallenge", run.After("dump DialogGameMenu(Clone)"));
            // Entering a challenge saves today's date in yyyy-MM-dd form.
            Assert.Contains("\"challenge_entry_time_last\": \"" + Today.ToString("yyyy-MM-dd") + "\"", Saved(player));
        }
    }

    [Fact]
    public void ADaysDealIsTheSameOnEveryRunAndItsParityGivesTheRuns() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Prefs(""));
            // Two separate launches from the same saved prefs; both must deal the same board for
            // day 1.
            Session first = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1), "dump Board");
            Session again = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1), "dump Board", "click ButtonGame", "wait 1",
                "click ButtonQuitChallenge", "wait 1", "click DialogTwoButtons(Clone)/Button1", "wait 1", PlayDay(2), "dump Board");
            string board = first.After("dump Board");
            Assert.Equal(board.Trim(), again.After("dump Board").Trim());
            // Day 1 gives 2 recycles; an even day such as day 2 gives 4.
            Assert.Contains("RecyclesLeft (0.85, -3.05) \"2\"", board);
            int[] cards = Solver.Deal(int.Parse(Regex.Match(first.Text, @"game number = (\d+)").Groups[1].Value));
            // Deal places 21 to 27 are the bottom pyramid row, which the board shows at y 0.70.
            Assert.Equal(string.Join(" ", cards.Skip(21).Take(7).Select(Solver.Name)), Session.Row(board, "0.70"));
            // Only when day 2 is not a future day: the second run leaves day 1 through the quit
            // dialog and plays day 2.
            if (Today.Day > 1) {
                // Index 1 selects the second "dump Board" in the log.
                string other = again.After("dump Board", 1);
                Assert.Contains("RecyclesLeft (0.85, -3.05) \"4\"", other);
                Assert.NotEqual(Session.Row(board, "0.70"), Session.Row(other, "0.70"));
                Assert.Contains("solitaire_game_open obj= entrance=6 tab=4", again.Text);
            }
        }
    }

    [Fact]
    public void WinningTheDayRecordsItAddsATokenAndTheCalendarTurnsItAchieved() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Prefs(""));
            // The first launch only logs the deal's game number; the second replays the same day-1
            // deal with its solution.
            Session dealt = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1));
            Session run = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1), WinningMoves(dealt.Text), "dump " + Calendar,
                "click " + Calendar + "/Close", "wait 4", "dump Board");
            // Everything logged from the reward's completion onward, where the calendar updates
            // Day1.
            string turned = run.Text.Substring(run.Text.IndexOf("> click PanelReward/ButtonComplete"));
            Assert.Contains("+ DialogManager/ForegroundCanvas/" + Calendar + "/Days/Day1/Token", turned);
            Assert.Contains("- DialogManager/ForegroundCanvas/" + Calendar + "/Days/Day1/Text", turned);
            Assert.Contains("WonDays (0.00, 0.00) \"1/7\"", run.After("dump " + Calendar));
            // The board dumped after closing the calendar shows 0 recycles left, unlike the 4 seen
            // when game_mode 5 is saved.
            Assert.Contains("RecyclesLeft (0.85, -3.05) \"0\"", run.After("dump Board"));
            string saved = Saved(player);
            Assert.Contains("\"total_win_token\": 1", saved);
            Assert.Contains("\"valid_win_token\": 1", saved);

            // A further launch checks that the won day stays marked after a restart.
            Session later = player.Launch(false, "wait 3", OpenCalendar, "dump " + Calendar + "/Days/Day1");
            Assert.Contains("Token", later.After("dump " + Calendar + "/Days/Day1"));
        }
    }

    [Fact]
    public void QuitChallengeKeepsTheGameOrLeavesToTheCalendarWhoseCloseDealsANormalGame() {
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Prefs(",\"game_mode\":5"));
            // Quit and Keep (Button2) first, then Quit and Leave (Button1), then Close on the
            // calendar, dumping the board after each step.
            Session run = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1), "dump Board", "click ButtonGame", "wait 1",
                "dump DialogGameMenu(Clone)", "click ButtonQuitChallenge", "wait 1", "dump DialogTwoButtons(Clone)",
                "click DialogTwoButtons(Clone)/Button2", "wait 1", "dump Board", "click ButtonGame", "wait 1", "click ButtonQuitChallenge",
                "wait 1", "click DialogTwoButtons(Clone)/Button1", "wait 1", "dump DialogManager", "click " + Calendar + "/Close", "wait 4",
                "dump Board", "click ButtonGame", "wait 1", "dump DialogGameMenu(Clone)");
            string menu = run.After("dump DialogGameMenu(Clone)");
            Assert.Contains("ButtonQuitChallenge", menu);
            Assert.DoesNotContain("ButtonNew", menu);
            Assert.DoesNotContain("ButtonDailyChallenge", menu);
            string ask = run.After("dump DialogTwoButtons(Clone)");
            Assert.Contains("\"DAILY CHALLENGE HAS NOT COMPLETED, DO YOU WANT TO LEAVE?\"", ask);
            Assert.Contains("\"LEAVE\"", ask);
            Assert.Contains("\"KEEP\"", ask);
            // Keep leaves the board exactly as it was.
            Assert.Equal(run.After("dump Board").Trim(), run.After("dump Board", 1).Trim());
            Assert.Contains(Calendar, run.After("dump DialogManager"));
            // After Close, a normal game with 4 recycles and a different bottom row is dealt.
            Assert.Contains("RecyclesLeft (0.85, -3.05) \"4\"", run.After("dump Board", 2));
            Assert.NotEqual(Session.Row(run.After("dump Board"), "0.70"), Session.Row(run.After("dump Board", 2), "0.70"));
            string normal = run.After("dump DialogGameMenu(Clone)", 1);
            Assert.Contains("ButtonNew", normal);
            // In the normal game's menu the daily button is enabled and is followed directly by
            // ItemToggleCardSuit.
            Assert.Contains("ButtonDailyChallenge (0.00, 0.00) [button]\n      ItemToggleCardSuit", normal);
        }
    }

    [Fact]
    public void TheThirdWonDayOpensTheFirstChestAndATakenChestIsNotGrantedAgain() {
        using (Launcher player = new Launcher()) {
            // Two tokens and day 1 won, so the next win brings the third token.
            player.SavePrefs(Prefs(",\"valid_win_token\":2,\"total_win_token\":2", 1));
            Session dealt = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1));
            string win = WinningMoves(dealt.Text);
            // Day 1 is won twice in one run with the same move script, since its deal does not
            // change.
            Session run = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1), win, "dump " + Calendar + "/Progress",
                PlayDay(1), win, "dump " + Calendar + "/Progress");
            string third = run.After("dump " + Calendar + "/Progress");
            // The third token opens Chest3; Chest5 stays closed.
            Assert.Contains("Chest3 (-50.00, 0.00) sprite=chest\n    Open", third);
            Assert.Contains("Chest5 (150.00, 0.00) sprite=chest\n  Chest7", third);
            string fourth = run.After("dump " + Calendar + "/Progress", 1);
            // After the fourth win, Head moves to 50, between Chest3 at -50 and Chest5 at 150, and
            // Chest5 is still not opened.
            Assert.Contains("Head (50.00, 0.00)", fourth);
            Assert.Contains("Chest5 (150.00, 0.00) sprite=chest\n  Chest7", fourth);
            string saved = Saved(player);
            Assert.Contains("\"daily_chest_3\": 1", saved);
            Assert.DoesNotContain("\"daily_chest_5\": 1", saved);
            // Two wins on top of the saved 2.
            Assert.Contains("\"total_win_token\": 4", saved);
        }
    }

    [Fact]
    public void PastSevenWinsAWinIsRecordedWithoutATokenAndANewMonthStartsTheChestsOver() {
        using (Launcher player = new Launcher()) {
            // Seven valid tokens and all three chests already taken.
            string allChests = ",\"valid_win_token\":7,\"total_win_token\":7,\"daily_chest_3\":1,\"daily_chest_5\":1,\"daily_chest_7\":1";
            player.SavePrefs(Prefs(allChests, 1));
            Session dealt = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1));
            Session run = player.Launch(false, "wait 3", OpenCalendar, PlayDay(1), WinningMoves(dealt.Text), "dump " + Calendar);
            // Day 1 is already in the records, so no Text is ever removed from it during this run.
            Assert.DoesNotContain("- DialogManager/ForegroundCanvas/" + Calendar + "/Days/Day1/Text", run.Text);
            Assert.Contains("WonDays (0.00, 0.00) \"7/7\"", run.After("dump " + Calendar));
            // The total still rises to 8 while the valid count stays capped at 7.
            Assert.Contains("\"total_win_token\": 8", Saved(player));
            Assert.Contains("\"valid_win_token\": 7", Saved(player));

            // Prefs with no won days ends in an empty records string, written as ""}; this swaps
            // that for day 1 of the previous month, and AddMonths carries January back to December
            // of the year before.
            player.SavePrefs(Prefs(allChests).Replace("\"\"}", "\"" + (Today.AddMonths(-1).Year * 10000 + Today.AddMonths(-1).Month * 100 + 1) + "\"}"));
            Session month = player.Launch(false, "wait 3", OpenCalendar, "dump " + Calendar + "/Progress", "dump " + Calendar + "/WonDays");
            // A new month shows no open chest and 0/7, although the chest flags and seven valid
            // tokens are still saved.
            Assert.DoesNotContain("Open", month.After("dump " + Calendar + "/Progress"));
            Assert.Contains("\"0/7\"", month.After("dump " + Calendar + "/WonDays"));
        }
    }

    [Fact]
    public void AFutureDayCannotBePicked() {
        // On the month's last day there is no future day, so the test passes without running.
        if (Today.Day == DaysInMonth) {
            return;
        }
        using (Launcher player = new Launcher()) {
            player.SavePrefs(Prefs(""));
            Session run = player.Launch(false, "wait 3", OpenCalendar, PlayDay(Today.Day + 1), "dump Board");
            // The click on the disabled day is ignored, so Play deals today: an odd day gives 2
            // recycles and an even day gives 4.
            Assert.Contains("RecyclesLeft (0.85, -3.05) \"" + (Today.Day % 2 == 1 ? 2 : 4) + "\"", run.After("dump Board"));
        }
    }
}

/// <summary>Deals a numbered game as NumberedBasicGameData does, and finds a winning line of moves for it.</summary>
static class Solver {
    /// <summary>
    /// Indexed by id / 4, so index 12 is the King.
    /// </summary>
    static readonly string[] Ranks = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    /// <summary>Card ids (rank * 4 + suit) of the 28 pyramid places, then the 24 stock cards in the order drawn.</summary>
    public static int[] Deal(int number) {
        // Draws without replacement: each step picks a slot below count, takes its id, and moves
        // the last remaining id into that slot; the call order on UnityEngine.Random must stay as
        // it is for the seeded sequence to match.
        List<int> ids = Enumerable.Range(0, 52).ToList();
        int[] cards = new int[52];
        UnityEngine.Random.InitState(number);
        int count = 52;
        for (int i = 0; i < 52; i++) {
            int pick = UnityEngine.Random.Range(0, count);
            cards[i] = ids[pick];
            ids[pick] = ids[--count];
        }
        // The 24 stock cards are reversed, so cards[28] is the card that was picked last.
        Array.Reverse(cards, 28, 24);
        return cards;
    }

    public static string Name(int id) {
        // Suit is id % 4 into "DCHS", so id 0 is "AD" and id 51 is "KS".
        return Ranks[id / 4] + "DCHS"[id % 4];
    }

    /// <summary>Moves in Play.Moves' form ("KC", "JS-2C", "D"), "R" for a recycle; null when no line wins.</summary>
    public static string Solve(int[] cards, int recycles) {
        List<string> moves = new List<string>();
        // The set records (gone, next, recycles) states already searched, so every state is
        // explored at most once.
        return Search(cards, 0, 0, recycles, new HashSet<(ulong, int, int)>(), moves) ? string.Join(" ", moves) : null;
    }

    /// <summary>A pyramid place is free when both places below it are gone (the bottom row always is).</summary>
    static bool Free(ulong gone, int place) {
        // Places are numbered row by row from the top, and a place p in 1-based row r covers p+r
        // and p+r+1; place 4 gives round(sqrt(10)) = 3, so it is free once 7 and 8 are gone, and
        // place 20 needs 26 and 27.
        int row = (int)Math.Round(Math.Sqrt((place + 1) * 2));
        return place > 20 || ((gone >> (place + row) & 1) == 1 && (gone >> (place + row + 1) & 1) == 1);
    }

    static bool Search(int[] cards, ulong gone, int next, int recycles, HashSet<(ulong, int, int)> seen, List<string> moves) {
        // All 28 pyramid bits set means a win, whatever is left in the stock.
        if ((gone & 0xFFFFFFF) == 0xFFFFFFF) {
            return true;
        }
        // A state reached before can only fail again here, so it is not searched twice.
        if (!seen.Add((gone, next, recycles))) {
            return false;
        }
        // The bottom rows first, then the stock's and the waste's top cards.
        List<int> open = new List<int>();
        // Descending order puts bottom-row places first, so pairs are tried in that order.
        for (int place = 27; place >= 0; place--) {
            if ((gone >> place & 1) == 0 && Free(gone, place)) {
                open.Add(place);
            }
        }
        // next counts the cards drawn so far; the stock top is the first place from 28 + next that
        // is not gone, and 52 means the stock is empty.
        int stock = 28 + next;
        while (stock < 52 && (gone >> stock & 1) == 1) {
            stock++;
        }
        // The waste top is the highest remaining place below 28 + next; when none is left the scan
        // stops at 27, which the filter below drops.
        int waste = 27 + next;
        while (waste >= 28 && (gone >> waste & 1) == 1) {
            waste--;
        }
        // Only real stock and waste places, 28 to 51, are added.
        open.AddRange(new[] { stock, waste }.Where(place => place >= 28 && place < 52));
        // A free King goes alone at once: taking it never spoils a line.
        int king = open.FirstOrDefault(place => cards[place] / 4 == 12, -1);
        if (king >= 0) {
            moves.Add(Name(cards[king]));
            if (Search(cards, gone | 1UL << king, next, recycles, seen, moves)) {
                return true;
            }
            moves.RemoveAt(moves.Count - 1);
            return false;
        }
        foreach (int a in open) {
            // Rank indexes summing to 11 make 13 in card values, such as J (10) with 2 (1); b > a
            // keeps each pair from being tried twice.
            foreach (int b in open.Where(b => b > a && cards[a] / 4 + cards[b] / 4 == 11)) {
                moves.Add(Name(cards[a]) + "-" + Name(cards[b]));
                if (Search(cards, gone | 1UL << a | 1UL << b, next, recycles, seen, moves)) {
                    return true;
                }
                moves.RemoveAt(moves.Count - 1);
            }
        }
        // A draw sets next to stock - 27, one past the drawn card: with stock at 30, next becomes
        // 3. A recycle resets next to 0 and costs one recycle, and is tried only when the stock is
        // empty and the waste holds a card.
        bool draw = stock < 52;
        if (draw || (recycles > 0 && waste >= 28)) {
            moves.Add(draw ? "D" : "R");
            if (Search(cards, gone, draw ? stock - 27 : 0, draw ? recycles : recycles - 1, seen, moves)) {
                return true;
            }
            moves.RemoveAt(moves.Count - 1);
        }
        return false;
    }
}
