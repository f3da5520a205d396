/*
 * Tests language choice. The out-of-process runs pass --lang-check, choose a language in the
 * start's selector, and check that the choice is written to the save's playerprefs.txt and that
 * later starts download and speak the matching bundle. The broken and nolang server copies check
 * that a language whose spoken name or index file is missing is dropped without an error line.
 * TextLocTests opens the init scene in process with the stored language set to EN and reads the
 * menu title text.
 */
using UnityEngine;
using Xunit;

public class LanguageTests : IClassFixture<Servers>
{
	/// <summary>
	/// One command per line, split before use: after 21 seconds a right push and release on the
	/// horizontal axis, then Action and Action 2, which the selector answers with ": selection".
	/// </summary>
	const string ToEnglish = "wait 21\naxis Horizontal 1\naxis Horizontal 0\nwait 3\ntap Action\nwait 3\ntap Action 2\nwait 5";
	readonly Servers servers;

	public LanguageTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void ChoosingEnglishAtStartStoresItAndTheNextStartFetchesAndSpeaksEnglish()
	{
		string save = Play.PreparedSave(servers);
		var lines = Play.Run(save, ToEnglish.Split('\n'), "--server", servers.url + "ok/", "--lang-check");
		Play.InOrder(lines, "Loaded FR", "Loaded EN", ": francais", ": droite-gauche", ": english", ": english", ": selection", ": bienvenue");
		Assert.Contains("lang\tstring\tEN", System.IO.File.ReadAllLines(System.IO.Path.Combine(save, "playerprefs.txt")));

		// On the second start the English bundle is not on disk yet, so it is downloaded, and
		// menu.en must then exist under the 0.3 folder.
		lines = Play.Run(save, new[] { "wait 40" }, "--server", servers.url + "ok/");
		Play.InOrder(lines, "missing file : menu.en", ": loading", "event lang using EN", "using lang en", ": bienvenue_en");
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(save, "assetbundles", "0.3", "menu.en")));

		// The third start goes into the level, where a short forward push leads to Louise's line,
		// which must carry the _en suffix.
		lines = Play.Run(save, Play.ToLevel.Concat("axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 6"), "--server", servers.url + "ok/");
		Play.InOrder(lines, "state change to Explore", "Mouth: louise_gauche_NM_en");
	}

	[Fact]
	public void AStoredLanguageThatIsEmptyFallsBackToFrench()
	{
		string save = Play.PreparedSave(servers);
		// SetPref keeps the key and type columns and replaces only the value, here with an empty
		// one.
		Play.SetPref(save, "lang", "");
		var lines = Play.Run(save, new[] { "wait 20" }, "--server", servers.url + "ok/");
		Play.InOrder(lines, "event lang using FR", "using lang fr", ": bienvenue_fr");
	}

	[Fact]
	public void ALanguageWhoseNameFailsToLoadIsLeftOutOfTheChoice()
	{
		// The broken copy lacks English's spoken name, so ": english" must never print even though
		// the same input chooses it.
		var lines = Play.Run(Play.PreparedSave(servers), ToEnglish.Split('\n'), "--server", servers.url + "broken/", "--lang-check");
		Play.InOrder(lines, "Loaded FR", ": francais", ": selection", ": bienvenue");
		Assert.Equal(-1, Play.Find(lines, ": english"));

		// The nolang copy has no lang/lang.xml, and the start must still reach the welcome without
		// printing any "error: " line.
		lines = Play.Run(Play.PreparedSave(servers), new[] { "wait 20" }, "--server", servers.url + "nolang/", "--lang-check");
		Play.InOrder(lines, ": bienvenue");
		Assert.Equal(-1, Play.Find(lines, "error: "));
	}

	[Fact]
	public void TheLanguageSelectorSpeaksEachChoiceAndKeepsTheValidatedOne()
	{
		// --scene starts straight in the selector scene on a fresh save, with no server argument.
		var lines = Play.Run(Play.NewSave(), new[] { "wait 8", "axis Horizontal 1", "axis Horizontal 0", "wait 4", "tap Action", "wait 4", "tap Action 2", "wait 1" }, "--scene", "Nav - Language");
		Play.InOrder(lines, "MENU LANG SELECTOR START", ": english", ": enConfirm", ": enChange", ": droite-gauche", ": francais", ": frConfirm", ": frChange", ": francais", ": selection", "language selected: FR");
		Assert.Equal(-1, Play.Find(lines, "error: "));
	}
}

[Collection("Engine")]
public class TextLocTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public TextLocTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void TheMenuTitleFollowsTheLanguage()
	{
		string save = Play.PreparedSave(servers);
		Play.SetPref(save, "lang", "EN");
		InProcess.Open("Nav - Init", save, servers.url + "ok/");
		Host.Run("wait 40");
		Assert.Equal("Main menu", GameObject.Find("Title").GetComponent<UnityEngine.UI.Text>().text);
	}
}
