// One short test a job (J1-J20 of the scope), each run through the example's scenes as a user
// would drive them, checking what the user would see.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class JobTests
{
	[Fact]
	public void J1_Start_SplashLoadingThenFirstTimeOrMainMenu() {
		Fresh();
		Load("Splash", 3.4f);
		Assert.Equal("Splash", Application.loadedLevelName);
		Wait(0.2f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Wait(2.6f);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.NotEqual("", Label("Tip Label"));
		Wait(3.5f);
		Assert.Equal(GameManager.MenuStates.FirstTime, GameManager.GameState.menuState);
		Assert.Equal("??????", Label("First Time Name Label"));
		Do("type First Time Input Bobby", "wait 0.5", "tap Help Back Button", "wait 0.5");
		Assert.Equal("v1.0.5", Label("Version Label"));

		Fresh(argKeepPrefs: true);
		Load("Main", 3.5f);
		Assert.Equal(GameManager.MenuStates.MainMenu, GameManager.GameState.menuState);
		Assert.NotNull(GameObject.Find("Main Menu Panel"));
	}
}
