using Xunit;

public class StartTests
{
	[Fact]
	public void StartPageShowsAndPlayLeadsIntoLevel1()
	{
		GameHost host = Play.Boot();
		string start = host.Screen();
		Assert.Contains("btPlaySP", start);
		Assert.Contains("tfLabel: Play", start);
		Assert.DoesNotContain("btContinueSP", start);

		host.Click("btPlaySP");
		host.Wait(3);
		Assert.Equal("level_1", UnityEngine.Application.loadedLevelName);
		Assert.Contains("mcPopupTutorial", host.Screen());

		host.Click("btPlayTutorial");
		host.Wait(4);
		SAB2_GameManager gm = Play.Find<SAB2_GameManager>("GameManagers");
		Assert.Equal(SAB2_GameManager.GameStates.Running, gm.GameState);
		Assert.Contains("tfTime: 4:5", host.Screen());
	}
}
