/*
 * Each test plays a tap sequence through GameRun and checks the printed screen text, where each
 * tap is printed after a "> " mark. A purchase is open shop, tap a row, confirm, then close the
 * receive dialog, so the tests can trace currency: the free 100 soulstones come first, then Thief
 * leaves 40.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Missions and shops (town panel 13), on the rows of data/: SHP00001 (100 soulstones for free, while
// fewer than 100 were gained), SHP00002 (job Thief for 60, not repeatable), SHP00003 (50 FoD for 30),
// SHP00004 (season shop, 10 event points), the "Bargain" lab parts (20 FoD), MIS00005 (buy at the shop twice).
public class MissionShopTests {
	const string Start = "ControllerTitle.OnClickGameStart";
	const string Shop = "ControllerTown.OnClickOpenShopMain";
	const string Tap = "GridMissionRow.OnClickEvent";
	const string Yes = "ConfirmManager.CloseDialog true";
	const string Close = "ReceiveDialogManager.OnClose";

	/// <summary>
	/// Returns the text from the last printed "&gt; tap" to the end; if that tap was never printed,
	/// LastIndexOf gives -1 and Substring throws.
	/// </summary>
	static string After(string screen, string tap) {
		return screen.Substring(screen.LastIndexOf("> " + tap));
	}

	[Fact]
	public void AShopItemIsPaidAndLeavesTheListAndItsMissionRewardsOnce() {
		using (var run = new GameRun()) {
			// The second Tap hits Thief, the row that takes the free soulstones' place: 100 − 60 =
			// 40. The restarts that follow check that the mission reward is not paid again on
			// reload.
			var screen = run.Play(Start, Shop, Tap, Yes, Close, Tap, Yes, Close, "screen", "ControllerTown.OnClickOpenMissionDaily",
				"ControllerTown.OnClickRestartGame", Start, "DialogManager.CloseDialog", Close,
				"ControllerTown.OnClickRestartGame", Start);
			Assert.Contains("LblBody: Buy Job Thief for 60 Soulstones?", screen);
			Assert.Contains("ReceiveDlg/LblBody: Job Thief", screen);
			Assert.Contains("SOULSTONE/LblBody: 40", screen);
			Assert.DoesNotMatch("GridMissionRow\\(Clone\\)/LblBody(#\\d)?: Job Thief", After(screen, "screen").Split("\n> ")[0]);
			Assert.Matches("LblProgress(#\\d)?: 2/2", After(screen, "ControllerTown.OnClickOpenMissionDaily"));
			Assert.Single(Regex.Matches(screen, "Mission complete: Buy 2 items at the shop"));
			Assert.Contains("GOLDSHARD/LblBody: 3", After(screen, "ControllerTown.OnClickRestartGame"));
		}
	}

	[Fact]
	public void ABargainPartIsBoughtWithFlagsOfDeath() {
		using (var run = new GameRun()) {
			// Three buys: the free 100 soulstones, Thief (40 left), then 50 FoD for 30 soulstones.
			// The bargain then takes 20 of those 50 FoD, leaving 30.
			var screen = run.Play(Start, Shop, Tap, Yes, Close, Tap, Yes, Close, Tap, Yes, Close,
				"ControllerTown.OnClickOpenShopPartsBargain", Tap, Yes);
			var bargain = After(screen, "ControllerTown.OnClickOpenShopPartsBargain");
			Assert.Matches("Buy (Luck \\+2|STR \\+3) for 20 Flags of Death\\?", bargain);
			Assert.Contains("FLAGOFDEATH/LblBody: 30", After(screen, Yes));
		}
	}

	[Fact]
	public void APurchaseWithTooLittleCurrencyIsRefused() {
		using (var run = new GameRun()) {
			var screen = run.Play(Start, "ControllerTown.OnClickOpenShopSeason", Tap);
			Assert.Contains("DialogManager/GOPanel/LblBody: Not enough to pay 10 Event Points.", screen);
			Assert.DoesNotContain("ConfirmManager/GOPanel/LblBody", screen);
		}
	}
}
