/*
 * Drives the game through Player the way the console loop does, then checks what a user would see.
 * PlayTest's constructor wipes saved prefs, recorded sounds, the debug flag and the reel strips
 * before each test. Player.Start then loads Initialize and runs into Game, and the helpers click
 * objects by name, read text meshes, test visibility and capture console output. Calling
 * Player.Start again inside a test rebuilds every object while PlayerPrefs keep their values,
 * which is how saving is checked. Parallel runs are switched off because the engine's object list,
 * the prefs file, SoundManager.Played and Console.Out are all static and shared.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the jobs through the player's scenes as a user would, on fresh PlayerPrefs.
/// </summary>
public abstract class PlayTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every one of them.
	/// </summary>
	protected PlayTest()
	{
		// Clears the values and rewrites playerprefs.txt, so nothing an earlier test saved, such
		// as credits or the bet, carries over.
		PlayerPrefs.DeleteAll();
		// Only Player.Screen clears Played, and the tests never call it, so without this a sound
		// check could see an earlier test's sounds.
		SoundManager.Played.Clear();
		Player.IsDebug = false;
		// Reels and SpinToBonus replace this static array, and BuildGame hands it to the Reel, so
		// it is set back to the 1..13 strips Player starts with.
		Player.Strips = Enumerable.Repeat(Enumerable.Range(1, 13).ToArray(), 5).ToArray();
	}

	/// <summary>
	/// Gives each reel column a strip of one icon, for a fixed result.
	/// </summary>
	protected static void Reels(params int[] icons)
	{
		// With one icon a strip, Reel can only stop at index 0 and ShowColumn shows strip[(0 +
		// row) % 1], so all three rows of column c show icons[c]. Reels(11, 11, 11, 1, 2)
		// therefore gives every payline 11, 11, 11, 1, 2. Call it before Player.Start, because the
		// strips are copied into the Reel when Game is built.
		Player.Strips = icons.Select(icon => new[] { icon }).ToArray();
	}

	protected static string Text(string name)
	{
		// GameObject.Find skips inactive objects, so asking for a hidden or missing name throws
		// NullReferenceException instead of returning a value.
		return GameObject.Find(name).GetComponent<tk2dTextMesh>().text;
	}

	protected static bool Shown(string name)
	{
		// True only while the object and all its parents are active, since Find checks
		// activeInHierarchy; destroyed objects have already left Engine.Objects.
		return GameObject.Find(name) != null;
	}

	protected static void Do(params string[] commands)
	{
		// Commands run in order and each is followed by one frame, so "wait 2.5" runs round(2.5 ×
		// 30) = 75 frames and then that one.
		foreach (var command in commands)
		{
			Player.Do(command);
		}
	}

	protected static string Output(Action action)
	{
		// The real writer is kept so it can be put back afterwards.
		var console = Console.Out;
		var output = new StringWriter();
		// From here on, the ads messages and Player.Do's "Nothing called" notices go into the
		// StringWriter.
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			// Restored in finally, so an action that throws doesn't leave later tests writing into
			// this buffer.
			Console.SetOut(console);
		}
		return output.ToString();
	}
}

public class StartTests : PlayTest
{
	[Fact]
	public void StartOpensGameWithDefaults()
	{
		// Start is captured so the ad start and banner lines printed while Initialize and Game
		// come up can be asserted.
		var output = Output(Player.Start);

		// Engine.Run(0.1f) in Start is three frames: Initialize is built at the end of the first
		// one, and Game must already be current when Start returns.
		Assert.Equal("Game", Engine.Scene);
		// With empty prefs the game shows 100 credits, a bet of 1 a line on 1 line (a total bet of
		// 1), no free games and a multiplier of 1.
		Assert.Equal(new[] { "100", "1", "1", "1", "0", "1" },
			new[] { "CreditsText", "BetPerLineText", "TotalBetText", "LinesText", "FreeGamesText", "MultipliedText" }.Select(Text));
		Assert.Contains("[ads] started", output);
		Assert.Contains("[ads] banner at the bottom", output);
		// BuildGame creates this panel inactive, so this asserts that nothing opened it during
		// start-up.
		Assert.False(Shown("ExtraCreditsPanel"));
	}

	[Fact]
	public void BetOneAddsOneWrapsAfterTenAndIsSaved()
	{
		// No spin happens in this test, so the 250 seen after the restart can only have come from
		// the prefs and not from the default 100.
		PlayerPrefs.SetInt("Credits", 250);
		Player.Start();
		// One LinesButton click makes 2 lines; three BetOne clicks go 1 → 2 → 3 → 4, and 4 × 2
		// lines = 8.
		Do("LinesButton", "BetOneButton", "BetOneButton", "BetOneButton");
		Assert.Equal("4", Text("BetPerLineText"));
		Assert.Equal("8", Text("TotalBetText"));

		// Restarting destroys and rebuilds every object, as reopening the app would, so the values
		// read below can only come from PlayerPrefs.
		Player.Start();
		Assert.Equal("4", Text("BetPerLineText"));
		Assert.Equal("250", Text("CreditsText"));
		// Six clicks take the bet from 4 to 10 and the seventh wraps it to 1; with the 2 saved
		// lines the total is 2.
		Do("BetOneButton", "BetOneButton", "BetOneButton", "BetOneButton", "BetOneButton", "BetOneButton", "BetOneButton");
		Assert.Equal("1", Text("BetPerLineText"));
		Assert.Equal("2", Text("TotalBetText"));
	}

	[Fact]
	public void BetMaxBetsTenALine()
	{
		Player.Start();
		// Two LinesButton clicks make 3 lines and BetMax sets 10 a line: 10 × 3 = 30.
		Do("LinesButton", "LinesButton", "BetMaxButton");
		Assert.Equal("10", Text("BetPerLineText"));
		Assert.Equal("30", Text("TotalBetText"));
	}

	[Fact]
	public void LinesGoUpToTwentyThenWrapAndAreSaved()
	{
		Player.Start();
		// BetOne makes 2 a line and two LinesButton clicks make 3 lines: 2 × 3 = 6.
		Do("BetOneButton", "LinesButton", "LinesButton");
		Assert.Equal("3", Text("LinesText"));
		Assert.Equal("6", Text("TotalBetText"));
		// LinePreview3 is a child of LinesNumber3, so it counts as shown only while that
		// indicator's object is also active.
		Assert.True(Shown("LinePreview3"));
		// Counts indicators whose IsActive is set across every object, hidden ones included.
		Assert.Equal(3, Engine.Objects.Select(o => o.GetComponent<LinesNumber>()).Count(l => l != null && l.IsActive));

		Player.Start();
		Assert.Equal("3", Text("LinesText"));
		// 17 more clicks take the saved 3 lines to 20, and 2 × 20 = 40; one more click wraps back
		// to a single line.
		Do(Enumerable.Repeat("LinesButton", 17).ToArray());
		Assert.Equal("20", Text("LinesText"));
		Assert.Equal("40", Text("TotalBetText"));
		Do("LinesButton");
		Assert.Equal("1", Text("LinesText"));
		Assert.Equal("2", Text("TotalBetText"));
		Assert.Equal(1, Engine.Objects.Select(o => o.GetComponent<LinesNumber>()).Count(l => l != null && l.IsActive));
	}
}

public class SpinTests : PlayTest
{
	/// <summary>
	/// Starts with the reels fixed to one icon a column, spins and waits for the payout to end.
	/// </summary>
	private static void SpinWith(params int[] icons)
	{
		// The strips are set first because BuildGame copies Player.Strips into the Reel when Game
		// is built.
		Reels(icons);
		Player.Start();
		// Only the click and one frame run here. The reel needs 20 steps of 0.1 s (60 frames) to
		// stop, so callers must wait afterwards.
		Do("SpinButton");
	}

	[Fact]
	public void SpinTakesTheBetAndPaysTheWinningLine()
	{
		SpinWith(11, 11, 11, 1, 2);
		// The bet of 1 is taken as soon as the spin is clicked, before the roll has run.
		Assert.Equal("99", Text("CreditsText"));
		// BetOne and LinesButton are clicked while the reels roll, and the asserts below show they
		// change nothing. The 2.5 s (75 frames) lets the 60-frame roll end.
		Do("BetOneButton", "LinesButton", "wait 2.5");
		Assert.Equal("1", Text("BetPerLineText"));
		Assert.Equal("1", Text("LinesText"));
		Assert.True(Shown("Line1"));
		// Symbol2 is cell index 1, column 0 row 1: the middle row that payline 1 runs along.
		Assert.Equal("Win_11", GameObject.Find("Symbol2").GetComponent<tk2dSpriteAnimator>().Clip);
		Do("wait 6");
		// After the count-up, 99 + 150 = 249 is shown, WinText is cleared and the credits are
		// saved.
		Assert.Equal("249", Text("CreditsText"));
		Assert.Equal(string.Empty, Text("WinText"));
		Assert.Equal(249, PlayerPrefs.GetInt("Credits"));
		Assert.Contains("Credits", SoundManager.Played);
	}

	[Fact]
	public void SpinIsRefusedWhenCreditsAreShort()
	{
		PlayerPrefs.SetInt("Credits", 5);
		PlayerPrefs.SetInt("BetPerLine", 10);
		// On the default single line the spin would cost 10, but only 5 credits are saved, so
		// credits and bet stay as they were.
		SpinWith(1, 2, 3, 4, 5);
		Do("wait 3");
		Assert.Equal("5", Text("CreditsText"));
		Assert.Equal("10", Text("BetPerLineText"));
	}

	[Fact]
	public void FreeGameCostsNothing()
	{
		PlayerPrefs.SetInt("FreeGames", 2);
		// The stored free games pay for this spin, so credits stay at 100 and one free game is
		// left.
		SpinWith(1, 2, 3, 4, 5);
		Assert.Equal("100", Text("CreditsText"));
		Assert.Equal("1", Text("FreeGamesText"));
	}

	[Fact]
	public void MultiplierPaysTheFirstWinOnly()
	{
		PlayerPrefs.SetInt("Multiplied", 3);
		PlayerPrefs.SetInt("LinesActive", 1);
		// LinesActive 1 plays payline 1 only, where 1, 1, 2, 3, 4 is a two-match.
		SpinWith(1, 1, 2, 3, 4);
		Do("wait 2.5");
		Assert.Equal("3", Text("MultipliedText")); // a two-match paying 0 leaves it
		// SpinWith restarts the game, so the credits and multiplier saved by the first spin carry
		// over.
		SpinWith(11, 11, 11, 1, 2);
		Do("wait 12");
		Assert.Equal((96 + 150 * 3 + 150).ToString(), Text("CreditsText"));
		// After the paying win the multiplier shows 1 again.
		Assert.Equal("1", Text("MultipliedText"));
	}

	[Fact]
	public void AutoSpinSpinsByItselfAndIsSaved()
	{
		Reels(1, 2, 3, 4, 5);
		Player.Start();
		// AutoSpin is toggled on before the first spin. The strips repeat no icon across columns
		// and each spin costs 1, so a fall of 8 or more in 20 s means spins kept starting without
		// further clicks.
		Do("AutoSpinButton", "SpinButton", "wait 20");
		Assert.True(int.Parse(Text("CreditsText")) <= 92);

		Player.Start();
		// The toggle comes back on after a restart, so its state was saved.
		Assert.True(GameObject.Find("AutoSpinButton").GetComponent<tk2dUIToggleButton>().IsOn);
	}

	[Fact]
	public void MegaWinShowsCoinsForFiveSecondsEachTime()
	{
		// At 10 a line on the default single line, each spin costs 10.
		PlayerPrefs.SetInt("BetPerLine", 10);
		for (var spin = 0; spin < 2; spin++)
		{
			// All five columns show 13, the wild, in every row. Each pass restarts the game, so
			// the mega win is checked a second time with the saved credits.
			SpinWith(13, 13, 13, 13, 13);
			// The 5.5 s covers the 2 s roll and finds the mega win still on screen.
			Do("wait 5.5");
			Assert.True(Shown("MegaWin"));
			Assert.Contains(Engine.Objects, o => o.activeInHierarchy && o.GetComponent<Coin>() != null);
			Assert.Contains("MegaWin", SoundManager.Played);
			// Within the next 5 s the panel and every active coin must be gone; the 3 s after that
			// lets the pass finish before the next restart.
			Do("wait 5");
			Assert.False(Shown("MegaWin"));
			Assert.DoesNotContain(Engine.Objects, o => o.activeInHierarchy && o.GetComponent<Coin>() != null);
			Do("wait 3");
		}
		// Two spins of 10 and two payouts of 50000 on the starting 100: 100 − 20 + 100000 =
		// 100080.
		Assert.Equal(100 - 2 * 10 + 2 * 50000, PlayerPrefs.GetInt("Credits"));
	}

	[Fact]
	public void OutOfCreditsGivesHundredAndThePanel()
	{
		PlayerPrefs.SetInt("Credits", 1);
		// The 1-credit spin leaves 0; once the reels stop, the credits are topped up to 100 and
		// the panel opens.
		SpinWith(1, 2, 3, 4, 5);
		Do("wait 2.5");
		Assert.Equal("100", Text("CreditsText"));
		Assert.True(Shown("ExtraCreditsPanel"));
		// While the panel is shown, a spin click takes nothing.
		Do("SpinButton");
		Assert.Equal("100", Text("CreditsText"));
		// Once the panel is closed, the next spin takes its credit again: 100 − 1 = 99.
		Do("ExtraCreditsCloseButton", "SpinButton");
		Assert.False(Shown("ExtraCreditsPanel"));
		Assert.Equal("99", Text("CreditsText"));
	}

	[Theory]
	[InlineData(new[] { 11, 13, 11, 1, 2 }, 150)] // the wild extends a run
	[InlineData(new[] { 12, 13, 12, 12, 1 }, 3)] // a run led by 12 drops its wilds
	[InlineData(new[] { 1, 2, 3, 11, 11 }, 10)] // a run may start at reel 4
	[InlineData(new[] { 1, 1, 2, 3, 4 }, 0)] // a two-match paying 0 is skipped
	public void LinePays(int[] icons, int win)
	{
		// One line at 1 a line, so each row's win is that line's payout.
		SpinWith(icons);
		Do("wait 2.5");
		// The payline sprite is shown only when the line paid, so a match that pays 0 leaves Line1
		// hidden.
		Assert.Equal(win > 0, Shown("Line1"));
		Do("wait 6");
		// The 6 s more let the count-up finish, so the saved credits are the 99 left after the bet
		// plus the win.
		Assert.Equal(99 + win, PlayerPrefs.GetInt("Credits"));
	}

	[Theory]
	[InlineData("BetPerLine", 15, "BetPerLineText", "10")]
	[InlineData("BetPerLine", 0, "BetPerLineText", "1")]
	[InlineData("Credits", 1000000000, "CreditsText", "999999999")]
	public void StoredValuesShowWithinBounds(string key, int stored, string text, string shown)
	{
		// Out-of-range saved values are bounded when shown: a bet of 15 shows 10, a bet of 0 shows
		// 1, and a billion credits show 999999999.
		PlayerPrefs.SetInt(key, stored);
		Player.Start();
		Assert.Equal(shown, Text(text));
	}
}

public class HelpAndBonusTests : PlayTest
{
	[Fact]
	public void HelpOpensTurnsPagesBothWaysAndBlocksSpins()
	{
		Player.Start();
		// HelpButton opens the panel, and the spin click made while it is open takes no credit.
		Do("HelpButton", "SpinButton");
		Assert.True(Shown("HelpPanel"));
		Assert.Equal("100", Text("CreditsText"));
		// Select is lazy: the clicks run only when Assert.Equal below walks the sequence, one
		// click before each clip is read, and walking it again would click again.
		var pages = new[] { "RightButton", "RightButton", "RightButton", "LeftButton" }.Select(button =>
		{
			Do(button);
			return GameObject.Find("HelpPanel").GetComponent<tk2dSpriteAnimator>().Clip;
		});
		// From Info1, which BuildGame plays, Right goes to 2, then 3, then wraps to 1; Left from 1
		// wraps to 3.
		Assert.Equal(new[] { "Info2", "Info3", "Info1", "Info3" }, pages);
		// After the panel is closed, spins work again and take 1 credit.
		Do("CloseHelpButton", "SpinButton");
		Assert.False(Shown("HelpPanel"));
		Assert.Equal("99", Text("CreditsText"));
	}

	/// <summary>
	/// Strips are given column by column, a column's icons split by spaces.
	/// </summary>
	private static void SpinToBonus(string strips)
	{
		// Commas split the columns and spaces split a column's strip, so "12,12 1 1,2,3,4" gives
		// column two the strip 12, 1, 1.
		Player.Strips = strips.Split(',').Select(strip => strip.Split(' ').Select(int.Parse).ToArray()).ToArray();
		Player.Start();
		// One spin, then 2.5 s so the 60-frame roll can end on the fixed strips.
		Do("SpinButton", "wait 2.5");
	}

	/// <summary>
	/// A strip no longer than the three rows is shown whole in its column, so these cases show 3, 4
	/// and 6 bonus icons (12) and expect 1, 2 and 3 chances.
	/// </summary>
	[Theory]
	[InlineData("12,1,2,3,4", 1)]
	[InlineData("12,12 1 1,2,3,4", 2)]
	[InlineData("12,12,2,3,4", 3)]
	public void BonusIconsOpenTheBonusRound(string strips, int chances)
	{
		SpinToBonus(strips);
		// Symbol1 is the top cell of the first column, which shows 12 in every case.
		Assert.Equal("Win_12", GameObject.Find("Symbol1").GetComponent<tk2dSpriteAnimator>().Clip);
		// A further spin click is refused: the credits stay at the 99 left by the first spin.
		Do("SpinButton");
		Assert.Equal("99", Text("CreditsText"));
		Do("wait 2.5");
		Assert.Equal("Bonus", Engine.Scene);
		Assert.Equal(chances, BonusManager.Instance.NumChances);
	}

	[Fact]
	public void BonusRoundGivesDifferentPrizesThenReturnsToGame()
	{
		SpinToBonus("12,12,2,3,4");
		// The first wait lets the bonus scene come up; each later tile is clicked 2.5 s after the
		// one before it.
		Do("wait 2.5", "Bonus1", "wait 2.5", "Bonus2", "wait 2.5", "Bonus3");
		// The clips are read before the last wait, because going back to Game destroys every Bonus
		// tile.
		var prizes = Enumerable.Range(1, 3).Select(tile => GameObject.Find("Bonus" + tile).GetComponent<tk2dSpriteAnimator>().Clip).ToList();
		Do("wait 2.5");

		Assert.Equal(3, prizes.Distinct().Count());
		// The prize number is read after the clip name's first six characters. A prize n up to 3
		// is counted as 5 × n free games and a higher one as n − 2 on the multiplier, so prize 2
		// gives 10 free games and prize 5 adds 3.
		var amounts = prizes.Select(prize => int.Parse(prize.Substring(6))).Select(n => n <= 3 ? (free: 5 * n, multiplier: 0) : (free: 0, multiplier: n - 2)).ToList();
		Assert.Equal("Game", Engine.Scene);
		Assert.Equal(amounts.Sum(a => a.free).ToString(), Text("FreeGamesText"));
		// The multiplier is counted from 1 before the prizes are added.
		Assert.Equal((1 + amounts.Sum(a => a.multiplier)).ToString(), Text("MultipliedText"));
	}

	[Fact]
	public void TileIsTakenOnce()
	{
		SpinToBonus("12,12,2,3,4");
		// The repeated clicks on Bonus1, both at once and after a wait, land on a tile already
		// taken, so only one of the three chances is spent.
		Do("wait 2.5", "Bonus1", "Bonus1", "wait 2.5", "Bonus1", "wait 2.5");
		Assert.Equal("Bonus", Engine.Scene);
		Assert.Equal(2, BonusManager.Instance.NumChances);
	}
}

public class AdsTests : PlayTest
{
	[Fact]
	public void DailyCreditsComeADayAfterTheLastStart()
	{
		// The last start is saved as two days ago, in the same yyyy-MM-dd form; the daily gift
		// then raises the credits to 200 and opens the panel.
		PlayerPrefs.SetString("LastPlayed", DateTime.UtcNow.AddDays(-2).ToString("yyyy-MM-dd"));
		Player.Start();
		Assert.Equal("200", Text("CreditsText"));
		Assert.True(Shown("ExtraCreditsPanel"));

		// A restart on the same day adds nothing and leaves the panel closed.
		Player.Start();
		Assert.Equal("200", Text("CreditsText"));
		Assert.False(Shown("ExtraCreditsPanel"));
	}

	[Fact]
	public void RewardedVideoGivesHundredEachTimeItIsWatched()
	{
		// The strips are fixed to a paying line so that a win's count-up can run during the last
		// video.
		Reels(11, 11, 11, 1, 2);
		Player.Start();
		var output = Output(() => Do("ExtraCreditsButton", "ExtraCreditsCloseButton", "ExtraCreditsButton"));
		// Each of the two watches prints one "[ads] rewarded video" line and adds 100: 100 + 200 =
		// 300.
		Assert.Equal(2, Regex.Matches(output, @"\[ads\] rewarded video").Count);
		Assert.Equal("300", Text("CreditsText"));
		Assert.True(Shown("ExtraCreditsPanel"));
		// This video is watched 6 s after the spin, sooner than the 8.5 s the other tests allow
		// for a payout to finish counting up.
		Do("ExtraCreditsCloseButton", "SpinButton", "wait 6", "ExtraCreditsButton", "wait 3");
		Assert.Equal(PlayerPrefs.GetInt("Credits").ToString(), Text("CreditsText")); // none lost to a win's count-up
	}

	[Fact]
	public void EveryFifthSpinShowsAVideoAndTheCountIsSaved()
	{
		Reels(1, 2, 3, 4, 5);
		var output = Output(() =>
		{
			Player.Start();
			// Three spins before the restart and seven after make ten in all, so two videos show
			// only if the spin count survived the restart.
			Do("SpinButton", "wait 2.5", "SpinButton", "wait 2.5", "SpinButton", "wait 2.5");
			Player.Start();
			for (var spin = 4; spin <= 10; spin++)
			{
				Do("SpinButton", "wait 2.5");
			}
		});
		// The pattern needs "video" right after "[ads] ", so the rewarded-video lines are not
		// counted.
		Assert.Equal(2, Regex.Matches(output, @"\[ads\] video").Count);
		Assert.DoesNotContain("interstitial", output);
		// 90 is what ten spins of 1 credit leave from 100.
		Assert.Equal("90", Text("CreditsText"));
	}

	[Fact]
	public void DebugStartShowsTheMediationTestSuiteBeforeGame()
	{
		// Start hands this flag to the Initialize component.
		Player.IsDebug = true;
		var output = Output(Player.Start);
		// IndexOf gives −1 for a missing line, so this fails unless the test-suite line is printed
		// and comes no later than the banner line.
		Assert.InRange(output.IndexOf("[ads] mediation test suite"), 0, output.IndexOf("[ads] banner"));
	}

	[Fact]
	public void BackKeyIsHandedToTheAds()
	{
		Player.Start();
		// The ads code prints the back key and returns false, so the key is not taken and the
		// BetOne click still raises the bet to 2.
		var output = Output(() => Do("back", "BetOneButton"));
		Assert.Contains("[ads] back key", output);
		Assert.Equal("2", Text("BetPerLineText"));
	}
}
