/*
 * Runs a separate game process on a fresh save and checks that the first warning repeats after its
 * follow-up line until Action 2 is tapped, after which ": selection" and the next warning follow
 * in that order.
 */
using Xunit;

public class InitTests
{
	[Fact]
	public void FirstStartSpeaksTheHeadphonesWarningUntilSkipped()
	{
		var lines = Play.Run(Play.NewSave(), new[] { "wait 12", "tap Action 2", "wait 1" });
		int first = Play.Find(lines, ": START_METTEZCASQUE_M_1");
		int next = Play.Find(lines, ": START_CONTINUER_M_1", first);
		int again = Play.Find(lines, ": START_METTEZCASQUE_M_1", next);
		int skip = Play.Find(lines, ": selection", again);
		Assert.True(first >= 0 && next > first && again > next, string.Join("\n", lines));
		Assert.True(skip > again, string.Join("\n", lines));
		Assert.True(Play.Find(lines, ": START_VOIXGAUCHE_M_1", skip) > skip, string.Join("\n", lines));
	}
}
