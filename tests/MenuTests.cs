using Xunit;

public class MenuTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public MenuTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void NewGameWithoutASaveLoadsTheLevelAndSavesIt()
	{
		string save = Play.PreparedSave(servers);
		var lines = Play.Run(save, Play.ToLevel, "--server", servers.url + "ok/");
		int glhf = Play.Find(lines, ": glhf");
		Assert.True(Play.Find(lines, ": speech_nouveaujeu") < glhf && glhf > 0, string.Join("\n", lines));
		Assert.True(Play.Find(lines, "state change to Explore", glhf) > glhf, string.Join("\n", lines));
	}
}
