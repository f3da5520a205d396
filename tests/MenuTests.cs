/*
 * Steers the main menu of a separate game process with typed axis and button commands, and checks
 * the spoken lines in order. Menu puts a 21-second wait before the typed text, which brings a
 * start on a prepared save to the menu, and splits the text into one command per line. Played adds
 * the two prefs that make a save count as having reached Level 1. The tests cover moving and going
 * back, a new game with and without a save, continuing with no lives left, scene selection,
 * settings, credits and quitting.
 */
using System.Collections.Generic;
using Xunit;

public class MenuTests : IClassFixture<Servers>
{
	/// <summary>
	/// Each is a push and a release of one axis, joined by a newline so that Menu's split turns it
	/// into two commands; Back is a forward push on the vertical axis.
	/// </summary>
	const string Right = "axis Horizontal 1\naxis Horizontal 0", Left = "axis Horizontal -1\naxis Horizontal 0", Back = "axis Vertical 1\naxis Vertical 0";
	readonly Servers servers;

	public MenuTests(Servers servers)
	{
		this.servers = servers;
	}

	List<string> Menu(string save, string typed)
	{
		return Play.Run(save, ("wait 21\n" + typed).Split('\n'), "--server", servers.url + "ok/");
	}

	/// <summary>A save of a player who has played the level.</summary>
	string Played()
	{
		string save = Play.PreparedSave(servers);
		Play.SetPref(save, "saveExists", "1");
		Play.SetPref(save, "lastSavedScene", "Level 1");
		return save;
	}

	[Fact]
	public void TheAxesAndButtonsSteerTheMenu()
	{
		// A left push from the first item must never print ": droite-gauche", and the expected
		// order requires Back to lead from the volume item through ": retour" to the settings
		// item.
		var lines = Menu(Play.PreparedSave(servers), Left + "\n" + Back + "\nwait 1\ntap Action 2\nwait 3\n" + Right + "\nwait 3\ntap Action 2\nwait 3\ntap Action\nwait 3\n" + Back + "\nwait 3");
		Assert.Equal(-1, Play.Find(lines, ": droite-gauche"));
		Assert.Equal(-1, Play.Find(lines, "error: "));
		Play.InOrder(lines, ": speech_nouveaujeu", ": gauche-droite", ": speech_parametres", ": selection", ": speech_volume", ": speech_volume", ": retour", ": speech_parametres");
	}

	[Fact]
	public void AReturningPlayerHearsOnlyTheWelcome_AndCanQuitMeanwhile()
	{
		// RetourMenu during the welcome must quit, and the instructions, already heard in the
		// prepared save, must not play.
		var lines = Play.Run(Play.PreparedSave(servers), new[] { "wait 16", "tap RetourMenu", "wait 1" }, "--server", servers.url + "ok/");
		Play.InOrder(lines, ": bienvenue", "Application.Quit");
		Assert.Equal(-1, Play.Find(lines, ": speech_instructions"));
	}

	[Fact]
	public void NewGameWithoutASaveLoadsTheLevelAndSavesIt()
	{
		string save = Play.PreparedSave(servers);
		var lines = Play.Run(save, Play.ToLevel, "--server", servers.url + "ok/");
		Play.InOrder(lines, ": speech_nouveaujeu", "loading scene Level 1", "saving progression", "state change to Explore");
		Assert.True(Play.Find(lines, ": glhf") > 0);
		// The second start on the same save must offer continue as its first item, and two Action
		// 2 taps then load Level 1 again.
		lines = Menu(save, "tap Action 2\nwait 4\ntap Action 2\nwait 5");
		Play.InOrder(lines, ": speech_continuer", "loading scene Level 1");
	}

	[Fact]
	public void NewGameOverASaveAsksForConfirmation()
	{
		var lines = Menu(Played(), "tap Action 2\nwait 4\n" + Right + "\nwait 3\ntap Action 2\nwait 4\ntap Action 2\nwait 5");
		int overwrite = Play.Find(lines, ": overwrite");
		// The level may load only after ": overwrite" is spoken, which must itself come after the
		// new-game item.
		Assert.True(Play.Find(lines, ": speech_nouveaujeu") < overwrite && Play.Find(lines, "loading scene Level 1") > overwrite, string.Join("\n", lines));
	}

	[Fact]
	public void ContinueWithNoLivesLeftSaysWhenTheNextComes()
	{
		string save = Played();
		// SetPref only replaces a line that already exists, so stats.lives must already be in the
		// prepared save's file.
		Play.SetPref(save, "stats.lives", "0");
		var lines = Menu(save, "tap Action 2\nwait 4\ntap Action 2\nwait 8");
		Play.InOrder(lines, ": speech_continuer", ": plusdevies", ": M_VIES_PROCHAINE_M_1", ": ouachetervies");
		// With no lives left, continuing must never load a level.
		Assert.Equal(-1, Play.Find(lines, "loading scene Level"));
	}

	[Fact]
	public void SceneSelectListsTheScenesBeforeTheLastSavedOne()
	{
		string save = Played();
		// With "The End" as the last saved scene, the selection lists earlier scenes, and choosing
		// the first one loads Level 1.
		Play.SetPref(save, "lastSavedScene", "The End");
		var lines = Menu(save, "tap Action 2\nwait 4\n" + Right + "\nwait 3\n" + Right + "\nwait 3\ntap Action 2\nwait 6\n" + Right + "\nwait 2\ntap Action 2\nwait 5");
		Play.InOrder(lines, ": CHEAT_SELECTIONNERSCENE_M_1", ": CHEAT_SCENE_M_1", ": CHEAT_COUNT_M_1_01", ": SCENE_M_1_01", "loading scene Level 1");
	}

	[Fact]
	public void SettingsSetTheVolumeAndToggleTheScreen()
	{
		var lines = Menu(Play.PreparedSave(servers), "tap Action 2\nwait 4\n" + Right + "\nwait 3\ntap Action 2\nwait 3\ntap Action 2\nwait 3\n" + Left + "\nwait 3\ntap Action 2\nwait 3\ntap Action 2\nwait 3\n"
			+ Back + "\nwait 3\n" + Right + "\nwait 3\ntap Action 2\nwait 3");
		// The expected order shows the volume read as 100 and then 90 after a left push, kept as
		// 90 after validation, and the screen item toggled off and then on.
		Play.InOrder(lines, ": speech_volume", ": speech_100", ": speech_90", ": selection", ": speech_90", ": screenOff", ": screenOn");
	}

	[Fact]
	public void CreditsPlayThenReturnToTheMenu_OrAreSkipped()
	{
		string toCredits = "tap Action 2\nwait 4\n" + Right + "\nwait 3\n" + Right + "\nwait 3\ntap Action 2\nwait 4";
		// A 16-second wait lets the credits finish on their own and return to the menu; the second
		// run taps RetourMenu during the first part, so the second part never prints.
		var lines = Menu(Play.PreparedSave(servers), toCredits + "\nwait 16");
		Play.InOrder(lines, ": credits", "state change to Credits", ": credits_1", ": credits_2", "loading scene Nav - Menu", ": bienvenue");
		lines = Menu(Play.PreparedSave(servers), toCredits + "\ntap RetourMenu\nwait 1");
		Play.InOrder(lines, ": credits_1", "loading scene Nav - Menu");
		Assert.Equal(-1, Play.Find(lines, ": credits_2"));
	}

	[Fact]
	public void TheQuitNodeEndsTheGame()
	{
		var lines = Menu(Play.PreparedSave(servers), "tap Action 2\nwait 4\n" + Left + "\nwait 3\ntap Action 2\nwait 3");
		// The quit item's selection must be followed by Application.Quit and then the analytics
		// quit line.
		Play.InOrder(lines, ": speech_quitter", ": selection", "Application.Quit", "analytics: quit");
	}
}
