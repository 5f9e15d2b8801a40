// The rules, branches and error paths the jobs rest on: the event hub, GameManager's round, record
// and purchases, and the store entries' limits.
using System;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Drives Messenger and GameManager purely by broadcasting the events the play code sends, then
/// reads the answers through Heard or the saved PlayerRecord. Each round is ended with a
/// HealthChange of -100 before the record is checked. The store test instead taps through the
/// screen and reads its labels.
/// </summary>
public class RuleTests
{
	[Fact]
	public void Messenger_ShapeErrorsNameTheEvent_NoListenerIsQuiet_RemoveAndCleanup() {
		Fresh(argService: false);
		Messenger.Broadcast<int>("Nobody", 1);
		int got = 0;
		Callback<int> add = v => got += v;
		Messenger.AddListener<int>("Count", add);
		InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => Messenger.AddListener<float>("Count", f => { }));
		Assert.Contains("\"Count\"", e.Message);
		Assert.Contains("\"Count\"", Assert.Throws<InvalidOperationException>(() => Messenger.Broadcast("Count")).Message);
		Messenger.Broadcast("Count", 2);
		Messenger.RemoveListener<int>("Count", add);
		Messenger.Broadcast("Count", 5);
		Assert.Equal(2, got);
		Messenger.AddListener<int>("Count", add);
		Messenger.Cleanup();
		Messenger.Broadcast<string>("Count", "now free");
		Assert.Equal(2, got);
	}

	// Listens to what GameManager says, as the screens do.
	class Heard
	{
		public int mult, leveledUpCount;
		public float distance, health;
		public bool leveledUp;
		/// <summary>
		/// Create it before StartGame to catch the opening broadcasts. leveledUpCount counts every
		/// PlayerLeveledUp broadcast, whether true or false.
		/// </summary>
		public Heard() {
			Messenger.AddListener<int, bool>("DistanceMultiplier", (m, s) => mult = m);
			Messenger.AddListener<float>("Distance", d => distance = d);
			Messenger.AddListener<float>("Health", h => health = h);
			Messenger.AddListener<bool>("PlayerLeveledUp", l => { leveledUp = l; leveledUpCount++; });
		}
	}

	static void Travel(float argDistance) { Messenger.Broadcast<float, Vector3>("DistanceChange", argDistance, Vector3.zero); }

	[Fact]
	public void Round_MultiplierDoublingThresholdHealthCapAndClockEndTheGame() {
		Fresh(argService: false);
		Heard heard = new Heard();
		GameManager.StartGame(GameManager.GameMode.Normal);
		Assert.Equal(1, heard.mult);
		// Distance is credited at the multiplier in force: 199 + 1 at x1 make 200, then 1000 at x2
		// adds 2000. The multiplier climbs only one step per event, so 2200 reaches x3 and the
		// zero move reaches x4.
		Travel(199f);
		Assert.Equal(1, heard.mult);
		Travel(1f);
		Assert.Equal(2, heard.mult);
		Travel(1000f);
		Assert.Equal(3, heard.mult);
		Assert.Equal(200f + 2000f, heard.distance);
		Travel(0f);
		Assert.Equal(4, heard.mult);

		// Health caps at 45. 180 drains of 0.25 reach exactly 0 with the game still on; the 181st
		// ends it, and health is broadcast again at 45.
		Messenger.Broadcast<float>("HealthChange", 100f);
		Assert.Equal(45f, heard.health);
		for (int i = 0; i < 180; i++) Messenger.Broadcast<float>("TimeChange", -0.25f);
		Assert.Equal(GameManager.GameStates.GameActive, GameManager.GameState.gameState);
		Assert.Equal(0f, heard.health);
		Messenger.Broadcast<float>("TimeChange", -0.25f);
		Assert.Equal(GameManager.GameStates.GameOver, GameManager.GameState.gameState);
		Assert.Equal(45f, heard.health);

		// Restarting resets distance, the multiplier and its 200 threshold.
		GameManager.StartGame(GameManager.GameMode.Normal);
		Assert.Equal(0f, heard.distance);
		Assert.Equal(1, heard.mult);
		Travel(200f);
		Assert.Equal(2, heard.mult);
	}

	[Fact]
	public void Round_FinalScorePerModeHighScoresLevelsAndTotals() {
		Fresh(argService: false);
		Heard heard = new Heard();
		// Hard scores distance plus 50 per coin, 35000 + 10 × 50 = 35500, and stores it in
		// highScoreHard only. The mode then reverts to Normal.
		GameManager.StartGame(GameManager.GameMode.Hard);
		Messenger.Broadcast<int>("ScoreChange", 10);
		Messenger.Broadcast<int>("CloseCallChange", 2);
		Travel(35000f);
		Messenger.Broadcast<float>("HealthChange", -100f);
		GameManager.PlayerRecord r = SavedRecord();
		Assert.Equal(35000f + 10 * 50, r.highScoreHard);
		Assert.Equal(0f, r.highScoreNormal);
		Assert.Equal(3, r.playerLevel);
		Assert.True(heard.leveledUp);
		Assert.Equal(2, r.totalCloseCalls);
		Assert.Equal(1, r.gamesPlayedHard);
		Assert.Equal(GameManager.GameMode.Normal, GameManager.CurrentGameMode);

		// A score of 100 does not beat 35500, so the high score stays. Totals still add, and
		// PlayerLeveledUp is sent again as false.
		GameManager.StartGame(GameManager.GameMode.Hard);
		Travel(100f);
		Messenger.Broadcast<float>("HealthChange", -100f);
		r = SavedRecord();
		Assert.Equal(35500f, r.highScoreHard);
		Assert.False(heard.leveledUp);
		Assert.Equal(35100f, r.totalDistance);
		Assert.Equal(10, r.totalCoins);
		Assert.Equal(2, heard.leveledUpCount);
	}

	[Fact]
	public void Purchases_PriceUpToCoinsOnHand_DistanceMultiplier_SpendingClampsAtZero() {
		Fresh(argService: false);
		GameManager.StartGame(GameManager.GameMode.Normal);
		Messenger.Broadcast<int>("ScoreChange", 25);
		Messenger.Broadcast<float>("HealthChange", -100f);
		GameManager.ItemPurchaseRequest request;
		request.item = GameManager.StoreItemType.DistanceMultiplier;
		// The price may not exceed the coins on hand: 26 against 25 is refused, and 25 spends
		// everything.
		request.itemPrice = 26;
		Messenger.Broadcast("RequestItemPurchase", request);
		Assert.Equal(25, SavedRecord().currentCoins);
		Assert.Equal(1, SavedRecord().playerDistMult);
		request.itemPrice = 25;
		Messenger.Broadcast("RequestItemPurchase", request);
		Assert.Equal(0, SavedRecord().currentCoins);
		Assert.Equal(2, SavedRecord().playerDistMult);

		GameManager.StartGame(GameManager.GameMode.Normal);
		Messenger.Broadcast<int>("ScoreChange", 10);
		Messenger.Broadcast<float>("HealthChange", -100f);
		// Spending 30 against 10 coins clamps to 0, while totalCoins keeps 25 + 10.
		Messenger.Broadcast<int>("TotalScoreChange", 30);
		Assert.Equal(0, SavedRecord().currentCoins);
		Assert.Equal(35, SavedRecord().totalCoins);
	}

	[Fact]
	public void Store_MaxQuantityAndEquipToggle() {
		Fresh();
		MainMenu();
		Rounds.Finish(argCoins: 600);
		Do("tap Equipment Button", "wait 0.5");
		// Ten Life Extenders at 50 each leave 100 of the 600. The eleventh tap is refused and the
		// button turns red. Two Equip taps unequip it again.
		for (int i = 0; i < 11; i++) Do("tap Life Extender Buy Button");
		Assert.Equal("10/10", Label("Life Extender Quantity Label"));
		Assert.Equal("100", Label("Equipment Coins Label"));
		Assert.Equal(Color.red, Get<UISlicedSprite>("Life Extender Buy Button").color);
		Do("tap Life Extender Equip Button", "tap Life Extender Equip Button");
		Assert.Equal("- Equip -", Label("Life Extender Equip Label"));
		Assert.Equal((int)GameManager.StoreItemType.None, PlayerPrefs.GetInt("EquippedItem"));
	}
}
