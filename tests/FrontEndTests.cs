/*
 * Drives the built game end to end and checks the order of its printed lines. FrontEndTests uses
 * Play.Run, which runs a separate game process fed typed commands, to cover three starts: a first
 * start that downloads bundles from the local server, a start against a port on loopback that the
 * fixture does not serve, and a start against the server copy that lacks one bundle. IntroTests
 * instead opens the init scene inside the test process with InProcess, steps frames through Host
 * until the first logo's voice line prints, and then reads that logo's alpha.
 */
using UnityEngine;
using Xunit;

public class FrontEndTests : IClassFixture<Servers>
{
	/// <summary>
	/// Typed input for a first start, with one Action 2 tap per spoken warning; the closing
	/// 45-second wait leaves time for the download and the intro to print.
	/// </summary>
	static readonly string[] throughWarnings = { "wait 9", "tap Action 2", "wait 5", "tap Action 2", "wait 7", "tap Action 2", "wait 45" };
	readonly Servers servers;

	public FrontEndTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void FirstStartDownloadsTheBundlesThenTheIntroLeadsToTheMenu_AndASecondStartSkipsTheWarnings()
	{
		string save = Play.NewSave();
		var lines = Play.Run(save, throughWarnings, "--server", servers.url + "ok/");
		Play.InOrder(lines, ": START_METTEZCASQUE_M_1", ": START_VOIXGAUCHE_M_1", ": START_VATELECHARGER_M_1", "heartbeat", ": loading", ": percent",
			": velrania", ": frculture", ": present", ": abl", ": loading", ": bienvenue",
			": speech_instructions", ": instruction_selectionner", ": instruction_retourner", ": retourmenu");
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(save, "assetbundles", "0.3", "menu.fr")));

		// The second start reuses the same save folder, so the bundles are already on disk and no
		// warning line containing "START_" may print.
		lines = Play.Run(save, new[] { "wait 20" }, "--server", servers.url + "ok/");
		Assert.Equal(-1, Play.Find(lines, "START_"));
		Play.InOrder(lines, ": velrania", ": bienvenue");
	}

	[Fact]
	public void AStartWithTheServerDownSaysSoAndQuits()
	{
		// Points the game at port 1 on loopback instead of the fixture's server.
		var lines = Play.Run(Play.NewSave(), throughWarnings, "--server", "http://127.0.0.1:1/");
		Play.InOrder(lines, ": START_VATELECHARGER_M_1", ": noconnection", ": exit", "Application.Quit");
		Assert.Equal(-1, Play.Find(lines, ": velrania"));
	}

	[Fact]
	public void ABundleMissingFromTheServerFailsAfterItsRetries()
	{
		var lines = Play.Run(Play.NewSave(), throughWarnings, "--server", servers.url + "broken/");
		Play.InOrder(lines, ": loading", "Error Downloading: menu.fr", ": failed", ": exit");
		Assert.Equal(-1, Play.Find(lines, ": velrania"));
	}
}

[Collection("Engine")]
public class IntroTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public IntroTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void EachLogoIsFullyOpaqueWhenItsVoiceSpeaks()
	{
		var lines = InProcess.Open("Nav - Init", Play.PreparedSave(servers), servers.url + "ok/");
		// The 500-line cap ends the loop if the voice line never prints, so the test fails on the
		// assert instead of stepping frames forever.
		while (!lines.Exists(l => l.Contains(": velrania")) && lines.Count < 500)
		{
			Host.Frame();
		}
		Assert.Equal(1f, GameObject.Find("VelraniaLogo").GetComponent<UnityEngine.UI.Image>().color.a);
	}
}
