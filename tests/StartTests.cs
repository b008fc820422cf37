/*
 * Checks that a fresh run opens the title scene and shows version v0.0.1.
 */
using Xunit;

public class StartTests {
	[Fact]
	public void TheProgramStartsAtTheTitleWithItsVersion() {
		using (var run = new GameRun()) {
			var screen = run.Play();
			Assert.Contains("[scene title]", screen);
			Assert.Contains("LblVersion: v0.0.1", screen);
		}
	}
}
