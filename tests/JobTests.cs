// One short test a job of the game, each run through the example's scenes as a user
// would drive them, checking what the user would see.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Each test starts from Fresh() so no test depends on another. Time passes only through Wait or
/// "wait" steps, so every duration below is game time the test chooses, not wall-clock time.
/// </summary>
public class JobTests
{
	[Fact]
	public void Start_SplashLoadingThenFirstTimeOrMainMenu() {
		// A new player goes Splash, then Loading, then Main. The waits add up so that each
		// assertion falls inside one scene's time on screen.
		Fresh();
		Load("Splash", 3.4f);
		Assert.Equal("Splash", Application.loadedLevelName);
		Wait(0.2f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Wait(2.6f);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.NotEqual("", Label("Tip Label"));
		Wait(3.5f);
		// A first run with no saved name lands on the first-time screen rather than the main menu.
		Assert.Equal(GameManager.MenuStates.FirstTime, GameManager.GameState.menuState);
		Assert.Equal("??????", Label("First Time Name Label"));
		Do("type First Time Input Bobby", "wait 0.5", "tap Help Back Button", "wait 0.5");
		Assert.Equal("v1.0.5", Label("Version Label"));

		// Reloading with the saved prefs kept checks that the name typed above was stored, so a
		// returning player skips straight to the main menu.
		Fresh(argKeepPrefs: true);
		Load("Main", 3.5f);
		Assert.Equal(GameManager.MenuStates.MainMenu, GameManager.GameState.menuState);
		Assert.NotNull(GameObject.Find("Main Menu Panel"));
	}

	[Fact]
	public void PlayerName_RefusedThenSavedAndSentToTheScoreService() {
		Fresh();
		Load("Main", 3.5f);
		// An empty entry and a name containing a character outside the accepted set are both
		// refused, and the menu stays on the first-time screen.
		Do("type First Time Input", "type First Time Input Bo?b");
		Assert.Equal("[ff2200]Name not valid. Please try again[-]", Label("Name Warning Label"));
		Assert.Equal(GameManager.MenuStates.FirstTime, GameManager.GameState.menuState);
		// A valid name moves on to the help screen. It is checked in two places: the locally saved
		// record and the record the score service holds for this player's unique ID.
		Do("type First Time Input Bobby", "wait 0.5");
		Assert.Equal(GameManager.MenuStates.GameHelp, GameManager.GameState.menuState);
		Assert.Equal("Bobby", SavedRecord().userName);
		Assert.Equal("Bobby", ServerRecord(GameManager.UniqueID).userName);
		// Renaming from the Stats panel must update the label, the local record and the server
		// record, just as the first entry did.
		Do("tap Help Back Button", "tap Stats Button", "wait 0.5", "type Stats Name Input Wellenor", "wait 0.5");
		Assert.Equal("Wellenor", Label("Stats Name Label"));
		Assert.Equal("Wellenor", SavedRecord().userName);
		Assert.Equal("Wellenor", ServerRecord(GameManager.UniqueID).userName);
	}

	[Fact]
	public void Round_NormalAndHard() {
		Fresh();
		MainMenu();
		Do("tap Normal Button", "wait 2");
		Assert.Equal("Normal Mode\n", Label("Mode Label"));
		// The distance label is a zero-padded seven-character number. After two seconds of play it
		// is expected between 10 and 25.
		int distance = int.Parse(Label("Distance Label"));
		Assert.InRange(distance, 10, 25);
		Assert.Equal(7, Label("Distance Label").Length);
		Assert.Equal(0f, Get<UILabel>("Multiplier Label").alpha);
		Assert.True(Get<UISlider>("Health Bar").sliderValue < 1f);
		Assert.NotNull(UnityEngine.Object.FindObjectsOfType(typeof(CubeInput)).FirstOrDefault());
		// Adding 200 minus the current distance brings the total to exactly 200. That is where the
		// multiplier label is expected to become visible showing x2.
		Messenger.Broadcast<float, Vector3>("DistanceChange", 200f - distance, Vector3.zero);
		Do("wait 0.1");
		Assert.Equal("x2", Label("Multiplier Label"));
		Assert.Equal(1f, Get<UILabel>("Multiplier Label").alpha);

		// Two Escapes leave the round, and the Game Over menu button returns to the menu.
		// Equipping an item before a Hard round checks that Hard mode hides the equipment button
		// anyway.
		Do("key escape", "key escape", "wait 0.5", "tap Game Over Menu Button", "wait 0.5");
		Do("tap Life Extender Equip Button");
		Do("tap Hard Button", "wait 1");
		Assert.Equal("Hard Mode\n(Powerups Disabled)", Label("Mode Label"));
		Assert.Null(GameObject.Find("Use Equipment Button"));
		// The range 100 to 115 allows for the distance already covered in the first second of the
		// Hard round, on top of the 100 added here.
		Messenger.Broadcast<float, Vector3>("DistanceChange", 100f, Vector3.zero);
		Do("wait 0.1");
		Assert.InRange(int.Parse(Label("Distance Label")), 100, 115);
	}

	[Fact]
	public void Barriers_SwipeMakesAFadingLineOfSegments() {
		Fresh();
		MainMenu();
		Do("tap Normal Button", "wait 0.5");
		// A horizontal swipe of 280 screen pixels becomes one line of about 10 to 11.5 world
		// units, built from at least seven child segments with box colliders.
		Do("swipe 100 200 380 200");
		LineBehavior line = UnityEngine.Object.FindObjectsOfType(typeof(LineBehavior)).Cast<LineBehavior>().Single();
		Assert.InRange(line.Size, 10f, 11.5f);
		Assert.True(line.transform.Cast<Transform>().Count(t => t.GetComponent<BoxCollider>() != null) >= 7);
		Assert.Contains("Barrier Line 1", Do("show"));
		// The line fades out within 0.6 seconds.
		Do("wait 0.6");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(LineBehavior)));
		// A swipe hugging the left screen edge produces no line at all.
		Do("swipe 2 100 2 700");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(LineBehavior)));
	}

	[Fact]
	public void Pickups_CoinHealthAndCloseCall() {
		Fresh();
		MainMenu();
		Do("tap Normal Button");
		// The third call passes the first skull as argNot, so two distinct skulls are obtained.
		TokenBehavior coin = Spawned("Coin(Clone)"), skull = Spawned("Red Skull(Clone)"), passed = Spawned("Red Skull(Clone)", skull);
		GameObject bomb = Bomb();
		int coins = int.Parse(Label("Coins Label")), closeCalls = int.Parse(Label("Close Calls Label"));
		float health = Get<UISlider>("Health Bar").sliderValue;
		// The bomb runs right along y = 0 through a coin and a skull, and passes a second skull closely.
		bomb.transform.position = new Vector3(-8, 0, 0);
		// At 10 units per second from x = -8, the bomb reaches the coin at x = -5 after 0.3 s and
		// the first skull at x = -1 after 0.7 s. Both hits land inside the first 0.8 s wait.
		bomb.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
		coin.transform.position = new Vector3(-5, 0, 0);
		skull.transform.position = new Vector3(-1, 0, 0);
		// The second skull sits 2.4 units off the bomb's path at x = 3, which the bomb reaches
		// after 1.1 s. The close call therefore falls in the second wait, while this skull itself
		// survives.
		passed.transform.position = new Vector3(3, 2.4f, 0);
		Do("wait 0.8");
		Assert.Equal(coins + 1, int.Parse(Label("Coins Label")));
		// Hitting a skull must cost more than 0.3 of the health slider's range.
		Assert.True(Get<UISlider>("Health Bar").sliderValue < health - 0.3f);
		Assert.True(coin == null && skull == null && passed != null);
		Do("wait 0.8");
		Assert.Equal(closeCalls + 1, int.Parse(Label("Close Calls Label")));
		// Six coins in total: one from the coin that was touched, and five more that the test
		// expects to arrive with the close call.
		Assert.Equal(coins + 6, int.Parse(Label("Coins Label")));
	}

	[Fact]
	public void Pickups_MegaCubeHelpersSpawnersAndTimedTokens() {
		Fresh();
		MainMenu();
		Do("tap Normal Button");
		TokenBehavior timed = Spawned("Coin(Clone)");
		// A freshly spawned coin carries a countdown between 1 and 12. The 13-second wait further
		// down is long enough for it to expire.
		Assert.InRange(int.Parse(timed.transform.FindChild("CountDown").GetComponent<TextMesh>().text), 1, 12);
		TokenBehavior cube = Spawned("Mega Cube(Clone)"), spawner = Spawned("Coin Spawner(Clone)");
		GameObject bomb = Bomb();
		// Running along y = -10, the bomb reaches the mega cube at x = -5 after 0.3 s, inside the
		// 0.4 s wait. Collecting it must fill the helper collection.
		bomb.transform.position = new Vector3(-8, -10, 0);
		bomb.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
		cube.transform.position = new Vector3(-5, -10, 0);
		spawner.transform.position = new Vector3(2, 10, 0);
		Do("wait 0.4");
		Assert.True(cube == null);
		Transform helpers = Find("Helper Collection").transform;
		Assert.True(helpers.childCount > 0);
		// Moving the bomb onto y = 10 puts the spawner 2 units ahead, reached after 0.2 s.
		// Collecting it must leave four coins whose names start with "Coin(Clone) - ".
		bomb.transform.position = new Vector3(0, 10, 0);
		bomb.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
		Do("wait 0.3");
		Assert.True(spawner == null);
		Assert.Equal(4, Find("Token Collection").transform.Cast<Transform>().Count(t => t.name.StartsWith("Coin(Clone) - ")));
		Do("wait 13");
		Assert.True(timed == null);
		// The destroyed tokens and helpers no longer listen.
		Assert.Empty(DeadListeners());
	}

	static GameObject Bomb() {
		// Single() fails the test unless exactly one object with CubeInput, the player's bomb, is
		// on the board.
		return ((Component)UnityEngine.Object.FindObjectsOfType(typeof(CubeInput)).Single()).gameObject;
	}

	// Waits for the board to hold a grown, collectable token of the kind (the bomb kept healthy meanwhile).
	static TokenBehavior Spawned(string argPrefix, TokenBehavior argNot = null) {
		// Polls every 0.1 s for up to 400 tries, so at most 40 s of game time. A token counts only
		// once its TweenScale has finished, meaning it has grown to full size.
		for (int i = 0; i < 400; i++) {
			Do("wait 0.1");
			TokenBehavior t = UnityEngine.Object.FindObjectsOfType(typeof(TokenBehavior)).Cast<TokenBehavior>()
				.FirstOrDefault(x => x.name.StartsWith(argPrefix) && x != argNot && x.GetComponent<TweenScale>().enabled == false);
			if (t != null) return t;
			// Healing by 45 on every miss keeps the round from ending by damage during the
			// polling.
			Messenger.Broadcast<float>("HealthChange", 45f);
		}
		// Running out of tries fails the test with the prefix that never appeared.
		throw new Xunit.Sdk.XunitException("no " + argPrefix + " spawned");
	}

	static string Scores(string argFunction, string argDifficulty) {
		// Queries the score service directly with one difficulty code. The results are checked as
		// raw text.
		return Service.Handle(argFunction, new System.Collections.Generic.Dictionary<string, string> { { "difficulty", argDifficulty } });
	}

	[Fact]
	public void GameOver_ScoreTotalsPanelAndUploads() {
		Fresh();
		MainMenu();
		Do("tap Normal Button", "wait 1");
		// Twelve coins, then a hit for 100 damage, ends the round at once.
		Messenger.Broadcast<int>("ScoreChange", 12);
		Messenger.Broadcast<float>("HealthChange", -100f);
		GameManager.PlayerRecord record = SavedRecord();
		Assert.Equal(GameManager.GameStates.GameOver, GameManager.GameState.gameState);
		// Each coin is worth 50 points on top of the distance. For example, 180.5 m plus 12 × 50
		// gives a Normal high score of 780.5, compared to three decimal places.
		Assert.Equal(record.totalDistance + 12 * 50, record.highScoreNormal, 3);
		Assert.Equal(12, record.currentCoins);
		Assert.Equal(12, record.totalCoins);
		Assert.Equal(1, record.gamesPlayedNormal);
		Assert.Equal(1, record.rateGameReminderCount);
		Do("wait 3");
		int score = (int)System.Math.Round(record.highScoreNormal);
		// The final score is the rounded high score padded to seven digits, for example 780.5
		// becomes "0000780". Coins are padded to four digits.
		Assert.Equal(score.ToString("D7"), Label("Final Score Label"));
		Assert.Equal("0012", Label("Final Coins Label"));
		Assert.Equal(1f, Get<UILabel>("New High Score Label").alpha);
		Assert.Equal(0f, Get<UILabel>("Level Up Label").alpha);
		// Difficulty code 2 holds the score itself. Code 10 holds the coin count as its score,
		// with the round's score carried in its data attribute.
		Assert.Contains("score=\"" + score + "\"", Scores("getScores", "2"));
		Assert.Contains("<score score=\"12\" difficulty=\"10\" data=\"" + score + "\"", Scores("getScores", "10"));

		Do("tap Play Again Button", "wait 1");
		// Adding 11000 m takes total distance past 10000, the first level boundary. The Game Over
		// panel must then show the level-up label, and the record must reach level 2.
		Messenger.Broadcast<float, Vector3>("DistanceChange", 11000f, Vector3.zero);
		Messenger.Broadcast<float>("HealthChange", -100f);
		Do("wait 0.5");
		Assert.Equal(1f, Get<UILabel>("Level Up Label").alpha);
		Assert.Equal(2, SavedRecord().playerLevel);
	}

	[Fact]
	public void PauseResumeQuit_EscapeAndBackground() {
		Fresh();
		MainMenu();
		// Pausing sets the time scale to 0, and resuming restores it to 1.
		Do("tap Normal Button", "wait 0.5", "tap Pause Button", "wait 0.5");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(GameManager.GameStates.GamePaused, GameManager.GameState.gameState);
		Assert.NotNull(GameObject.Find("Pause Panel"));
		Do("tap Resume Button", "wait 0.5");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("Pause Panel"));
		// Sending the app to the background during play pauses the round.
		Do("background");
		Assert.Equal(GameManager.GameStates.GamePaused, GameManager.GameState.gameState);
		// Escape from the paused state ends the round rather than resuming it, and time runs again
		// at scale 1.
		Do("foreground", "key escape");
		Assert.Equal(GameManager.GameStates.GameOver, GameManager.GameState.gameState);
		Assert.Equal(1f, Time.timeScale);
		Do("key escape", "wait 0.5");
		Assert.Equal(GameManager.MenuStates.MainMenu, GameManager.GameState.menuState);
		// Backgrounding while on the menu does not block starting a round. Escape then pauses that
		// round.
		Do("background", "tap Normal Button", "key escape");
		Assert.Equal(GameManager.GameStates.GamePaused, GameManager.GameState.gameState);

		Fresh(argKeepPrefs: true);
		Load("Main", 1f);
		// The prefs file is deleted before the quit. The name read back afterwards can therefore
		// only come from a file written when Escape quits from the main menu.
		File.Delete(System.Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS"));
		Do("key escape");
		Assert.True(Application.hasQuit);
		Assert.Equal("Bobby", SavedRecordFromFile().userName);
	}

	static GameManager.PlayerRecord SavedRecordFromFile() {
		// Reload forces the record to be read from the file, not from values held in memory.
		PlayerPrefs.Reload();
		return SavedRecord();
	}

	[Fact]
	public void Menus_EachButtonSlidesItsPanelIn() {
		Fresh();
		MainMenu();
		string[,] menus = {
			{ "Help Button", "Help Panel" }, { "Credits Button", "Credits Panel" }, { "Stats Button", "Stats Panel" },
			{ "Settings Button", "Settings Panel" }, { "Equipment Button", "Equipment Panel" }, { "Backgrounds Button", "Backgrounds Panel" },
			{ "Play Store Button", "Play Store Panel" }, { "Leaderboard Button", "Leaderboard Panel" } };
		// Each panel slides up from below. After 0.1 s it must have risen above -800, and 0.4 s
		// later it rests at the origin. Meanwhile the main menu panel is gone.
		for (int i = 0; i < menus.GetLength(0); i++) {
			Do("tap " + menus[i, 0], "wait 0.1");
			Assert.True(Find(menus[i, 1]).transform.localPosition.y > -800f);
			Do("wait 0.4");
			Assert.Equal(Vector3.zero, Find(menus[i, 1]).transform.localPosition);
			Assert.Null(GameObject.Find("Main Menu Panel"));
			// The back button name is derived from the panel name, for example "Help Panel"
			// becomes "Help Back Button".
			Do("tap " + menus[i, 1].Replace("Panel", "Back Button"), "wait 0.5");
			Assert.Null(GameObject.Find(menus[i, 1]));
			Assert.NotNull(GameObject.Find("Main Menu Panel"));
		}
		Do("tap Stats Button", "wait 0.5");
		Assert.StartsWith("Player Level: 1", Label("Stats Label"));
	}

	[Fact]
	public void PlayerStats_PanelAndMainMenu() {
		Fresh();
		MainMenu();
		// One finished round of 10 coins and 100 m. The main menu then shows the best-score lines,
		// with Hard still at 0, the coins on hand and level 1.
		Rounds.Finish(argCoins: 10, argDistance: 100f);
		Assert.StartsWith("Norm: ", Label("Best Scores Label"));
		Assert.EndsWith("\nHard:   0", Label("Best Scores Label"));
		Assert.Equal("10", Label("Coins On Hand Label"));
		Assert.Equal("lvl: 1", Label("Player Level Label"));
		Do("tap Stats Button", "wait 0.5");
		string stats = Label("Stats Label");
		// The bracketed pair counts Normal and Hard games separately, here 1 and 0.
		Assert.Contains("Games Played: 1      ( 1 / 0 )", stats);
		Assert.Contains("\nCurrent Coins: 10\nTotal Coins Collected: 10\nCoins per Game (avg): 10", stats);
		Assert.Contains("Best Hard Score: 0.00", stats);
		// With levels every 10000 m, the remaining distance is 10000 minus the total. For example,
		// 100 m travelled shows "9,900.00m" in the N2 format.
		Assert.Contains("Distance until next Level: " + (10000 - SavedRecord().totalDistance).ToString("N2") + "m", stats);
		Assert.Equal("Service ID:\n" + GameManager.UniqueID, Label("Service ID Label"));
	}

	[Fact]
	public void EquipmentStore_BuyEquipSaved() {
		Fresh();
		MainMenu();
		// With no coins, Buy changes nothing and the quantity stays 0/10.
		Do("tap Equipment Button", "wait 0.5", "tap Life Extender Buy Button");
		Assert.Equal("0/10", Label("Life Extender Quantity Label"));
		Do("tap Equipment Back Button", "wait 0.5");
		Rounds.Finish(argCoins: 220);
		// From 220 coins, one Death Killer and two Life Extenders leave 20 coins. The third Life
		// Extender purchase is refused because 20 coins do not cover it.
		Do("tap Equipment Button", "wait 0.5", "tap Death Killer Buy Button", "tap Life Extender Buy Button", "tap Life Extender Buy Button", "tap Life Extender Buy Button");
		Assert.Equal("2/10", Label("Life Extender Quantity Label"));
		Assert.Equal("20", Label("Equipment Coins Label"));
		Assert.Equal(20, SavedRecord().currentCoins);
		Assert.Equal(2, PlayerPrefs.GetInt("LifeExtenderitemQuantity"));
		// Only one item can be equipped at a time. Equipping Death Killer resets the Life Extender
		// label, and the choice is stored as the item type's integer.
		Do("tap Life Extender Equip Button");
		Assert.Equal("Equipped", Label("Life Extender Equip Label"));
		Do("tap Death Killer Equip Button");
		Assert.Equal("- Equip -", Label("Life Extender Equip Label"));
		Assert.Equal("Equipped", Label("Death Killer Equip Label"));
		Assert.Equal((int)GameManager.StoreItemType.DeathKiller, PlayerPrefs.GetInt("EquippedItem"));

		// A restart keeps every purchase: the bought entry listed after the equipped one too.
		Do("tap Life Extender Equip Button");
		Fresh(argKeepPrefs: true);
		Load("Main", 3.5f);
		Do("tap Equipment Button", "wait 0.5");
		Assert.Equal("Equipped", Label("Life Extender Equip Label"));
		// After the restart the Death Killer quantity bought earlier is still 1/10, even though
		// Life Extender is the equipped item.
		Assert.Equal("1/10", Label("Death Killer Quantity Label"));
	}

	[Fact]
	public void EquipmentInARound_HealAndKillSkull() {
		Fresh();
		MainMenu();
		Rounds.Finish(argCoins: 200);
		// Buying two Life Extenders and one Death Killer uses all 200 coins. Life Extender is
		// equipped, so its icon group appears in the round and the Death icon group does not.
		Do("tap Equipment Button", "wait 0.5", "tap Life Extender Buy Button", "tap Life Extender Buy Button", "tap Death Killer Buy Button", "tap Life Extender Equip Button");
		Do("tap Equipment Back Button", "wait 0.5", "tap Normal Button", "wait 0.5");
		Assert.Equal("2x", Label("Equipment Count Label"));
		Assert.NotNull(GameObject.Find("Life Icon Group"));
		Assert.Null(GameObject.Find("Death Icon Group"));
		Messenger.Broadcast<float>("HealthChange", -20f);
		float health = Get<UISlider>("Health Bar").sliderValue;
		Do("tap Use Equipment Button");
		// One Life Extender heals 11.25 health on a 45-point bar, so the slider rises by 0.25.
		Assert.Equal(health + 11.25f / 45f, Get<UISlider>("Health Bar").sliderValue, 2);
		Assert.Equal("1x", Label("Equipment Count Label"));
		Assert.Equal(Color.red, Get<UISlicedSprite>("Equipment Button Background").color);
		// A second tap while the button is red is ignored and the count stays at 1x. The button
		// turns green again after a cooldown of just over 10 s.
		Do("tap Use Equipment Button");
		Assert.Equal("1x", Label("Equipment Count Label"));
		Do("wait 10.1");
		Assert.Equal(Color.green, Get<UISlicedSprite>("Equipment Button Background").color);

		Do("key escape", "key escape", "key escape", "wait 0.5", "tap Equipment Button", "wait 0.5", "tap Death Killer Equip Button", "tap Equipment Back Button", "wait 0.5");
		Do("tap Normal Button");
		TokenBehavior near = Spawned("Red Skull(Clone)");
		// The bomb is placed 3 units above a grown skull. Death Killer must then destroy that
		// skull and use the last charge.
		Bomb().transform.position = near.transform.position + new Vector3(0, 3, 0);
		Do("tap Use Equipment Button");
		Assert.True(near == null);
		Assert.Equal("0x", Label("Equipment Count Label"));
	}

	[Fact]
	public void DistanceMultiplier_PriceCapAndUse() {
		Fresh();
		MainMenu();
		Do("tap Equipment Button", "wait 0.5");
		// The distance multiplier is locked below level 2, so the first Buy attempt does nothing.
		Assert.Equal("Reach [009900]Level 2[-] to unlock", Label("Distance Multiplier Warning Label"));
		Do("tap Distance Multiplier Buy Button", "tap Equipment Back Button", "wait 0.5");
		// A round of 10001 m reaches level 2. The first upgrade then costs 25 coins, leaving 5 of
		// the 30. The next upgrade costs 75 and needs level 4.
		Rounds.Finish(argCoins: 30, argDistance: 10001f);
		Do("tap Equipment Button", "wait 0.5");
		Assert.Equal("x1", Label("Distance Multiplier Quantity Label"));
		Assert.Equal("25", Label("Distance Multiplier Price Label"));
		Assert.Equal("", Label("Distance Multiplier Warning Label"));
		Do("tap Distance Multiplier Buy Button");
		Assert.Equal("x2", Label("Distance Multiplier Quantity Label"));
		Assert.Equal("75", Label("Distance Multiplier Price Label"));
		Assert.Equal("Reach [009900]Level 4[-] to unlock", Label("Distance Multiplier Warning Label"));
		Assert.Equal(5, SavedRecord().currentCoins);
		Do("tap Equipment Back Button", "wait 0.5", "tap Normal Button", "wait 0.5");
		// The bought x2 multiplier shows from the start of a Normal round and stays hidden in
		// Hard.
		Assert.Equal("x2", Label("Multiplier Label"));
		Do("key escape", "key escape", "key escape", "wait 0.5", "tap Hard Button", "wait 0.5");
		Assert.Equal(0f, Get<UILabel>("Multiplier Label").alpha);
	}

	[Fact]
	public void Backgrounds_LevelLockEquipAndPreview() {
		Fresh();
		MainMenu();
		Rounds.Finish(argCoins: 300);
		// Paper2 needs level 2, so with 300 coins the first Buy only shows the level requirement.
		// After reaching level 2 the purchase costs 100 coins, leaving 200.
		Do("tap Backgrounds Button", "wait 0.5", "tap Paper2 Buy Button");
		Assert.Equal("[00ff00]level 2[-]", Label("Paper2 Quantity Label"));
		Do("tap Backgrounds Back Button", "wait 0.5");
		Rounds.Finish(argDistance: 10001f);
		Do("tap Backgrounds Button", "wait 0.5", "tap Paper2 Buy Button");
		Assert.Equal("[ffff00]Purchased[-]", Label("Paper2 Quantity Label"));
		Assert.Equal("200", Label("Backgrounds Coins Label"));
		Do("tap Paper2 Equip Button");
		Assert.Equal("Equipped", Label("Paper2 Equip Label"));
		Assert.Equal("- Equip -", Label("Paper Equip Label"));
		Assert.Equal("BackMaterialPaper2", Find("Board").renderer.sharedMaterial.name);
		// Equipping an unbought background only previews it on the board. Leaving the panel
		// restores the equipped one.
		Do("tap Water Equip Button");
		Assert.Equal("BackMaterialWater", Find("Board").renderer.sharedMaterial.name);
		Assert.Equal("- Preview -", Label("Water Equip Label"));
		Do("tap Backgrounds Back Button", "wait 0.5");
		Assert.Equal("BackMaterialPaper2", Find("Board").renderer.sharedMaterial.name);

		// The bought, equipped background is still equipped and on the board after a restart.
		Fresh(argKeepPrefs: true);
		Load("Main", 3.5f);
		Assert.Equal("BackMaterialPaper2", Find("Board").renderer.sharedMaterial.name);
		Do("tap Backgrounds Button", "wait 0.5");
		Assert.Equal("Equipped", Label("Paper2 Equip Label"));
	}

	static void SeedPlayer(string argId, string argName, int argScore, string argDifficulty = "2") {
		// Creates a player on the score service under an ID and display name, then records one
		// score for it. Difficulty defaults to the Normal code "2".
		Service.Handle("createPlayer", new System.Collections.Generic.Dictionary<string, string> { { "username", argId }, { "first_name", argName } });
		Service.Handle("createScore", new System.Collections.Generic.Dictionary<string, string> { { "username", argId }, { "score", argScore.ToString() }, { "difficulty", argDifficulty } });
	}

	static string[] Rows(string argLabel) {
		// Gathers every label with this name across the leaderboard's rows, ordered by parent
		// name. The labels are split into lines with empty lines dropped, giving one entry per
		// visible row.
		return UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().Where(l => l.name == argLabel)
			.OrderBy(l => l.transform.parent.name).SelectMany(l => l.text.Split('\n')).Where(r => r.Length > 0).ToArray();
	}

	[Fact]
	public void Leaderboard_TypesRanksOwnRowFilterAndFailures() {
		Fresh();
		MainMenu();
		// Fourteen seeded players score 1000 to 14000. The third is given a name the Top Players
		// list is expected to mask. The extra 500 for the second ID checks that a lower score does
		// not replace its best.
		for (int i = 1; i <= 14; i++) SeedPlayer("id" + i, i == 3 ? "Shitake" : "Player" + i, 1000 * i);
		SeedPlayer("id2", "Player2", 500);
		Rounds.Finish(argCoins: 150);
		int score = (int)System.Math.Round(SavedRecord().highScoreNormal);
		Do("tap Leaderboard Button", "wait 1");
		Assert.Equal("Your rank based on your [ff0000]Best Score[-] compared to the world", Label("Leaderboard Heading Label"));
		// Every seeded score above the player's counts as one rank. For example, a score of 7400
		// leaves 8000 to 14000 above it, giving rank 15 - 7 = 8.
		int rank = 15 - score / 1000;
		// The rank view shows eleven rows with the player's row in the middle, so the first row is
		// rank minus 5. The player's own name and score are coloured red.
		Assert.Equal(11, Rows("Ranks Label").Length);
		Assert.Equal((rank - 5).ToString(), Rows("Ranks Label")[0]);
		Assert.Contains("[FF0000]Bobby[-]", Rows("Names Label"));
		Assert.Contains("[FF0000]" + score.ToString("N0") + "[-]", Rows("Scores Label"));

		// Switching type shows a loading message first. The full list of fourteen seeded players
		// plus the player arrives within 0.3 s.
		Do("select Leaderboard Type - Top Players -");
		Assert.Equal("Leaderboard Loading...", Label("Server Fail Label"));
		Do("wait 0.3");
		Assert.Equal(15, Rows("Ranks Label").Length);
		Assert.Equal(new[] { "1", "2", "3" }, Rows("Ranks Label").Take(3));
		Assert.Equal("14,000", Rows("Scores Label")[0]);
		Assert.Contains("******", Rows("Names Label"));
		Assert.DoesNotContain("Shitake", Rows("Names Label"));
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(UIGrid)).Cast<UIGrid>().Single().transform.childCount);

		Do("select Leaderboard Type - High Scores -", "wait 0.3");
		Assert.Equal("The 100 [ff0000]Highest Scores[-] in the world", Label("Leaderboard Heading Label"));
		// The High Scores list is score by score rather than player by player, so it has 17 rows,
		// and the player's name appears on two of them.
		Assert.Equal(17, Rows("Ranks Label").Length);
		Assert.Equal(2, Rows("Names Label").Count(n => n == "[FF0000]Bobby[-]"));

		// Hard mode has no scores yet, which is reported as an empty list rather than a failure.
		Do("check Hard Mode Checkbox on", "wait 0.3");
		Assert.Equal("No [FF0000]High Scores[-] Yet...\n\nNow's the perfect time to play!", Label("Server Fail Label"));
		// With the service stopped, the next request reports the server as unreachable and clears
		// every row.
		Service.Stop();
		Do("check Hard Mode Checkbox off", "wait 0.3");
		Assert.Equal("Unable to reach the leaderboard server.\nPlease try again later.", Label("Server Fail Label"));
		Assert.Empty(Rows("Names Label"));
	}

	[Fact]
	public void Settings_AudioResetAndDebug() {
		Fresh();
		MainMenu();
		Rounds.Finish(argCoins: 60);
		string id = GameManager.UniqueID;
		Do("tap Equipment Button", "wait 0.5", "tap Life Extender Buy Button", "tap Equipment Back Button", "wait 0.5");
		// Turning audio off is saved as 0 under AudioStatus and applies to tokens spawned later in
		// a round.
		Do("tap Settings Button", "wait 0.5", "tap Audio Button");
		Assert.Equal("AudioOff", Get<UISprite>("Audio Icon").spriteName);
		Assert.Equal(0, PlayerPrefs.GetInt("AudioStatus"));
		Assert.False(GameManager.AudioStatus);

		Do("tap Debug Button", "wait 0.1");
		Assert.StartsWith("Game Mode: MainMenu / Settings\nDevice Model: Stand-in Model", Label("Device Info Label"));
		Do("tap Settings Back Button", "wait 0.5", "tap Normal Button", "wait 0.3");
		Assert.False(Spawned("Coin(Clone)").localAudioStatus);
		// Program.Execute drives the swipe directly here instead of through Do.
		Program.Execute("swipe 100 200 300 200");
		LineBehavior line = UnityEngine.Object.FindObjectsOfType(typeof(LineBehavior)).Cast<LineBehavior>().Single();
		// With the debug option on, a barrier line shows its countdown text, and its segments are
		// drawn.
		Assert.NotEqual("", line.deathCountDown.GetComponent<TextMesh>().text);
		Assert.True(line.transform.FindChild("Segment 1").renderer.enabled);

		// Reset Stats clears coins, games and equipment quantities and turns audio back on. It
		// keeps the unique ID and returns to the first-time screen.
		Do("key escape", "key escape", "key escape", "wait 0.5", "tap Settings Button", "wait 0.5", "tap Reset Stats Button", "wait 0.5");
		GameManager.PlayerRecord record = SavedRecord();
		Assert.Equal(id, record.uniqueID);
		Assert.Equal(0, record.currentCoins);
		Assert.Equal(0, record.gamesPlayedNormal);
		Assert.Equal(GameManager.MenuStates.FirstTime, GameManager.GameState.menuState);
		Assert.Equal(0, PlayerPrefs.GetInt("LifeExtenderitemQuantity"));
		Assert.True(GameManager.AudioStatus);
	}

	[Fact]
	public void RateReminder_AfterSixteenGamesAndAnswers() {
		Fresh();
		MainMenu();
		// Each finished round adds one to the reminder count. At 16, the next start of Main opens
		// the reminder panel.
		for (int i = 0; i < 16; i++) Rounds.Finish();
		Assert.Equal(16, SavedRecord().rateGameReminderCount);
		Fresh(argKeepPrefs: true);
		Load("Main", 3.5f);
		Assert.NotNull(GameObject.Find("Reminder Panel"));
		// "Later" closes the panel, records the answer as No and restarts the count from 0.
		Do("tap Reminder Later Button", "wait 0.6");
		Assert.Null(GameObject.Find("Reminder Panel"));
		Assert.Equal(GameManager.PlayerRatedGame.No, SavedRecord().playerRatedGame);
		Assert.Equal(0, SavedRecord().rateGameReminderCount);

		Do("tap Play Store Button", "wait 0.5");
		// Rating opens the store page and records Yes. After that, finished rounds no longer add
		// to the reminder count.
		string said = Output(() => Do("tap Rate Button"));
		Assert.Contains("[OpenURL] market://details?id=com.TelroMex.BouncingBombs", said);
		Assert.Equal(GameManager.PlayerRatedGame.Yes, SavedRecord().playerRatedGame);
		Do("tap Play Store Back Button", "wait 0.5");
		Rounds.Finish();
		Assert.Equal(0, SavedRecord().rateGameReminderCount);
	}

	[Fact]
	public void DonationsAndAds_UnpaidStandInKeepsAds() {
		Fresh();
		MainMenu();
		// A smart banner is shown on the menus and the pause screen, hidden during play, and shown
		// again after the round ends.
		Assert.Equal("SMART_BANNER", AdMobUnityPlugin.banner);
		Assert.True(AdMobUnityPlugin.shown);
		Assert.Equal(new Vector3(0, -102, 0), Find("Bottom Buttons").transform.localPosition);
		Do("tap Normal Button");
		Assert.False(AdMobUnityPlugin.shown);
		Do("tap Pause Button");
		Assert.True(AdMobUnityPlugin.shown);
		Do("tap Resume Button", "key escape", "key escape");
		Assert.True(AdMobUnityPlugin.shown);
		Do("key escape", "wait 0.5", "tap Play Store Button", "wait 0.5");
		// A donation that is not completed leaves the ads running and the thanks label invisible.
		string said = Output(() => Do("tap Donate 99 Button"));
		Assert.Contains("[Billing] purchase of donation.99 was not completed", said);
		Assert.Equal(0f, Get<UILabel>("Donation Thanks Label").alpha);
		Do("tap Play Store Back Button", "wait 0.5");
		Assert.True(AdMobUnityPlugin.shown);
		Assert.False(AdMobUnityPlugin.stopped);

		// Marking the purchase as made and sending PurchaseCompleted stops the ads. It also moves
		// the bottom buttons down from -102 to -160 and disables the TweenScale on the Play Store
		// button.
		AndroidPurchases.purchased = true;
		Find("GameManager").SendMessage("PurchaseCompleted");
		Assert.True(AdMobUnityPlugin.stopped);
		Assert.Equal(new Vector3(0, -160, 0), Find("Bottom Buttons").transform.localPosition);
		Assert.False(Find("Play Store Button").GetComponent<TweenScale>().enabled);
	}

	[Fact]
	public void ContactSupport_MailtoLink() {
		Fresh();
		MainMenu();
		Do("tap Settings Button", "wait 0.5");
		// The support link carries a percent-encoded subject and body. The body includes the
		// service ID, build version, phone model, operating system and screen size, and ends with
		// an empty feedback line.
		string said = Output(() => Do("tap Support Button"));
		Assert.Contains("[OpenURL] mailto:support@bouncingbombs.example?subject=Bouncing%20Bombs%20Support%20%28v1.0.5%29&body=Service%20Tag%3A%20" + GameManager.UniqueID +
			"%0ABuild%20Version%3A%20v1.0.5%0APhone%20Model%3A%20Stand-in%20Model%20480x800%0AO%2FS%3A%20Android%20OS%204.2.2%20%28stand-in%29%0AScreen%3A%20480%20x%20800%0A%0AFeedback%3A%20\n", said);
	}

	[Fact]
	public void SavedRecord_RestartMigrationAndRefusal() {
		Fresh();
		MainMenu();
		// Coins from a finished round survive a restart, and the saved name sends the player
		// straight to the main menu.
		Rounds.Finish(argCoins: 33);
		Fresh(argKeepPrefs: true);
		Load("Main", 3.5f);
		Assert.Equal("33", Label("Coins On Hand Label"));
		Assert.Equal(GameManager.MenuStates.MainMenu, GameManager.GameState.menuState);

		Fresh();
		// Prefs in the older layout of separate keys are folded into one record when Main loads.
		// HighDistance becomes the Normal high score and TotalScore becomes the current coins. The
		// old keys are removed afterwards.
		PlayerPrefs.SetString("UserName", "Oldtimer");
		PlayerPrefs.SetFloat("HighDistance", 1234f);
		PlayerPrefs.SetInt("TotalScore", 77);
		PlayerPrefs.SetInt("PlayerLevel", 3);
		PlayerPrefs.SetString("UniqueID", "old-id");
		PlayerPrefs.Save();
		PlayerPrefs.Reload();
		Load("Main", 3.5f);
		GameManager.PlayerRecord record = SavedRecord();
		Assert.Equal("Oldtimer", record.userName);
		Assert.Equal(1234f, record.highScoreNormal);
		Assert.Equal(77, record.currentCoins);
		Assert.Equal(3, record.playerLevel);
		Assert.Equal("old-id", record.uniqueID);
		Assert.False(PlayerPrefs.HasKey("UserName") || PlayerPrefs.HasKey("TotalScore"));
		Assert.Equal("77", Label("Coins On Hand Label"));

		Fresh();
		MemoryStream other = new MemoryStream();
		// A validly serialized object of the wrong type under PlayerRecord must make the
		// GameManager constructor throw, rather than being read as a record.
		new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(other, new System.Collections.Generic.List<string> { "x" });
		PlayerPrefs.SetString("PlayerRecord", System.Convert.ToBase64String(other.ToArray()));
		System.Exception refused = Assert.ThrowsAny<System.Exception>(() => new GameManager());
		Assert.Contains("Unexpected type in saved data", refused.Message);
	}

	[Fact]
	public void TestScene_PlayerRecordDragReadoutAndButton() {
		Fresh();
		Load("Test", 0.1f);
		ScoreServerManager.ScoreServerRequest request = default(ScoreServerManager.ScoreServerRequest);
		request.type = ScoreServerManager.ScoreServerRequestType.SetPlayer;
		// Starts from the default record and overrides a few fields. The Test scene's readout must
		// then list them as name=value lines after the SetPlayer request.
		request.playerRecord = GameManager.GenerateDefaultPlayerRecord();
		request.playerRecord.uniqueID = "11111111-2222-3333-4444-555555555555";
		request.playerRecord.userName = "Tester";
		request.playerRecord.totalCoins = 4321;
		Messenger.Broadcast("ScoreServerRequest", request);
		Wait(4.5f);
		Assert.Contains("userName=Tester\nuniqueID=11111111-2222-3333-4444-555555555555\n", Label("Test Label"));
		Assert.Contains("\ntotalCoins=4321\n", Label("Test Label"));
		Do("swipe 240 400 300 500");
		// Viewport values are the screen position divided by the screen size and shown to one
		// decimal. For example, 300 over 480 is 0.625, printed as 0.6.
		Assert.Equal("Screen Pos:  (300.0, 500.0, 0.0)\nViewPt Pos:  (0.6, 0.6, 0.0)\nWorld 1 Pos: (3.0, 5.0, -10.0)\nWorld 2 Pos: (3.0, 5.0, -10.0)\nMouse Finished Dragging",
			Label("Position Label"));
		Do("tap Wellenor Button");
		Assert.Equal("Wellenor Button", Label("Wellenor Label"));

		// Saved data of another type is refused, and the default record is shown.
		MemoryStream other = new MemoryStream();
		new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(other, new System.Collections.Generic.List<string> { "x" });
		// The wrong-type payload is compressed and base64-encoded before being stored on the
		// service. A GetPlayer request then fails with the type message, and the readout falls
		// back to the default record's name.
		Service.Handle("setPlayerData", new System.Collections.Generic.Dictionary<string, string> { { "username", request.playerRecord.uniqueID },
			{ "key", "playerRecord" }, { "value", System.Convert.ToBase64String(ZipUtilities.Compress(other.ToArray())) } });
		request.type = ScoreServerManager.ScoreServerRequestType.GetPlayer;
		string said = Output(() => { Messenger.Broadcast("ScoreServerRequest", request); Wait(0.5f); });
		Assert.Contains("Player record not read: Unexpected type in saved data", said);
		Assert.Contains("userName=??????\n", Label("Test Label"));
	}
}
