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

	[Fact]
	public void J2_PlayerName_RefusedThenSavedAndSentToTheScoreService() {
		Fresh();
		Load("Main", 3.5f);
		Do("type First Time Input", "type First Time Input Bo?b");
		Assert.Equal("[ff2200]Name not valid. Please try again[-]", Label("Name Warning Label"));
		Assert.Equal(GameManager.MenuStates.FirstTime, GameManager.GameState.menuState);
		Do("type First Time Input Bobby", "wait 0.5");
		Assert.Equal(GameManager.MenuStates.GameHelp, GameManager.GameState.menuState);
		Assert.Equal("Bobby", SavedRecord().userName);
		Assert.Equal("Bobby", ServerRecord(GameManager.UniqueID).userName);
		Do("tap Help Back Button", "tap Stats Button", "wait 0.5", "type Stats Name Input Wellenor", "wait 0.5");
		Assert.Equal("Wellenor", Label("Stats Name Label"));
		Assert.Equal("Wellenor", SavedRecord().userName);
		Assert.Equal("Wellenor", ServerRecord(GameManager.UniqueID).userName);
	}

	[Fact]
	public void J3_Round_NormalAndHard() {
		Fresh();
		MainMenu();
		Do("tap Normal Button", "wait 2");
		Assert.Equal("Normal Mode\n", Label("Mode Label"));
		int distance = int.Parse(Label("Distance Label"));
		Assert.InRange(distance, 10, 25);
		Assert.Equal(7, Label("Distance Label").Length);
		Assert.Equal(0f, Get<UILabel>("Multiplier Label").alpha);
		Assert.True(Get<UISlider>("Health Bar").sliderValue < 1f);
		Assert.NotNull(UnityEngine.Object.FindObjectsOfType(typeof(CubeInput)).FirstOrDefault());
		Messenger.Broadcast<float, Vector3>("DistanceChange", 200f - distance, Vector3.zero);
		Do("wait 0.1");
		Assert.Equal("x2", Label("Multiplier Label"));
		Assert.Equal(1f, Get<UILabel>("Multiplier Label").alpha);

		Do("key escape", "key escape", "wait 0.5", "tap Game Over Menu Button", "wait 0.5");
		Do("tap Life Extender Equip Button");
		Do("tap Hard Button", "wait 1");
		Assert.Equal("Hard Mode\n(Powerups Disabled)", Label("Mode Label"));
		Assert.Null(GameObject.Find("Use Equipment Button"));
		Messenger.Broadcast<float, Vector3>("DistanceChange", 100f, Vector3.zero);
		Do("wait 0.1");
		Assert.InRange(int.Parse(Label("Distance Label")), 100, 115);
	}

	[Fact]
	public void J4_Barriers_SwipeMakesAFadingLineOfSegments() {
		Fresh();
		MainMenu();
		Do("tap Normal Button", "wait 0.5");
		Do("swipe 100 200 380 200");
		LineBehavior line = UnityEngine.Object.FindObjectsOfType(typeof(LineBehavior)).Cast<LineBehavior>().Single();
		Assert.InRange(line.Size, 10f, 11.5f);
		Assert.True(line.transform.Cast<Transform>().Count(t => t.GetComponent<BoxCollider>() != null) >= 7);
		Assert.Contains("Barrier Line 1", Do("show"));
		Do("wait 0.6");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(LineBehavior)));
		Do("swipe 2 100 2 700");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(LineBehavior)));
	}

	[Fact]
	public void J5_Pickups_CoinHealthAndCloseCall() {
		Fresh();
		MainMenu();
		Do("tap Normal Button");
		TokenBehavior coin = Spawned("Coin(Clone)"), skull = Spawned("Red Skull(Clone)"), passed = Spawned("Red Skull(Clone)", skull);
		GameObject bomb = Find("Item 0");
		int coins = int.Parse(Label("Coins Label")), closeCalls = int.Parse(Label("Close Calls Label"));
		float health = Get<UISlider>("Health Bar").sliderValue;
		// The bomb runs right along y = 0 through a coin and a skull, and passes a second skull closely.
		bomb.transform.position = new Vector3(-8, 0, 0);
		bomb.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
		coin.transform.position = new Vector3(-5, 0, 0);
		skull.transform.position = new Vector3(-1, 0, 0);
		passed.transform.position = new Vector3(3, 2.4f, 0);
		Do("wait 0.8");
		Assert.Equal(coins + 1, int.Parse(Label("Coins Label")));
		Assert.True(Get<UISlider>("Health Bar").sliderValue < health - 0.3f);
		Assert.True(coin == null && skull == null && passed != null);
		Do("wait 0.8");
		Assert.Equal(closeCalls + 1, int.Parse(Label("Close Calls Label")));
		Assert.Equal(coins + 6, int.Parse(Label("Coins Label")));
	}

	// Waits for the board to hold a grown, collectable token of the kind.
	static TokenBehavior Spawned(string argPrefix, TokenBehavior argNot = null) {
		for (int i = 0; i < 400; i++) {
			TokenBehavior t = UnityEngine.Object.FindObjectsOfType(typeof(TokenBehavior)).Cast<TokenBehavior>()
				.FirstOrDefault(x => x.name.StartsWith(argPrefix) && x != argNot && x.GetComponent<TweenScale>().enabled == false);
			if (t != null) return t;
			Do("wait 0.1");
		}
		throw new Xunit.Sdk.XunitException("no " + argPrefix + " spawned");
	}
}
