/*
 * Touch gestures typed as "touch ..." commands, run through Play.Run with a prepared save and the
 * fixture's ok server; the tests check the order of the sounds and state changes they print.
 */
using Xunit;

public class TouchTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public TouchTests(Servers servers)
	{
		this.servers = servers;
	}

	System.Collections.Generic.List<string> Run(params string[] typed)
	{
		return Play.Run(Play.PreparedSave(servers), typed, "--server", servers.url + "ok/");
	}

	[Fact]
	public void ADoubleTapEntersAndATapRepeatsInTheMenu()
	{
		var lines = Run("wait 21", "touch doubletap", "wait 3", "touch tap", "wait 3");
		Play.InOrder(lines, ": instruction_commencer", ": selection", ": speech_nouveaujeu", ": speech_nouveaujeu");
	}

	[Fact]
	public void QuickSwipesSteerAndStrike_SlowOnesDoNothing_TwoFingersGoBackToTheMenu()
	{
		var lines = Run("wait 21", "touch doubletap", "wait 3", "touch swipe right slow", "wait 2", "touch swipe right", "wait 3");
		int slow = Play.Find(lines, ": speech_nouveaujeu");
		Play.InOrder(lines, ": speech_nouveaujeu", ": gauche-droite", ": speech_parametres");
		// The first sound after the menu's speech belongs to the quick swipe, so the slow swipe
		// printed no sound in between.
		Assert.Equal(Play.Find(lines, ": gauche-droite"), Play.Find(lines, "sound", slow + 1));

		// In the level, quick swipes strike north and west, and a two-finger swipe loads the menu.
		lines = Run(Play.ToLevel.Concat("tap Action 2", "wait 2", "touch swipe up", "wait 2", "touch swipe left", "wait 2", "touch swipe2 right", "wait 3"));
		Play.InOrder(lines, "state change to Combat", "NORTH: sword_swing_front", "WEST: sword_swing_left", "loading scene Nav - Menu");
	}

	[Fact]
	public void APinchInGuardsUntilTheFingersLift_AFastPinchOutPushes()
	{
		var lines = Run(Play.ToLevel.Concat("touch pinch in slow", "wait 1", "touch lift", "wait 1", "touch pinch in", "wait 1", "touch pinch out slow", "wait 1", "touch lift", "wait 1", "touch pinch in", "wait 1", "touch pinch out", "wait 1", "touch lift", "wait 1"));
		Play.InOrder(lines, "state change to Explore", ": blake_shield", ": blake_shieldOff", ": blake_shield", ": blake_pushback");
		// The "(" makes the match hit blake_shield lines but not blake_shieldOff. The slow
		// pinch-out that follows a held pinch-in neither shields again nor pushes.
		Assert.Equal(2, lines.FindAll(l => l.Contains(": blake_shield (")).Count);
		Assert.Single(lines, l => l.Contains(": blake_pushback"));
	}
}
