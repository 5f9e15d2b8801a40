// The host's part: the scenes Splash, Loading, Main and Test, built in code as the Unity editor
// would have laid them out (objects, components, inspector values, prefabs and references).
using System;
using System.Collections.Generic;
using UnityEngine;
using MS = GameManager.MenuStates;

public static class Scenes
{
	/// <summary>
	/// These fields are shared by the builders. BuildMain sets prefabs and gameManager before it
	/// builds the board and the UI, and BuildUI sets menuLayer before its first Panel call. Prefab,
	/// MenuButton and Panel depend on that order. The fields keep their values between scene loads.
	/// </summary>
	static GameObject gameManager, menuLayer, prefabs;

	/// <summary>
	/// Program loads scenes by these names: from the command line, with "Splash" as the default.
	/// </summary>
	public static void Register() {
		Host.RegisterScene("Splash", BuildSplash);
		Host.RegisterScene("Loading", BuildLoading);
		Host.RegisterScene("Main", BuildMain);
		Host.RegisterScene("Test", BuildTest);
	}

	// ---- small helpers ----
	static GameObject Node(string argName, GameObject argParent) {
		GameObject go = new GameObject(argName);
		if (argParent != null) go.transform.parent = argParent.transform;
		return go;
	}
	/// <summary>
	/// The setup callback runs right after the component is added and fills in the values an
	/// inspector would hold. A null callback adds the component unchanged.
	/// </summary>
	static T Add<T>(GameObject argObject, Action<T> argSetup = null) where T : Component {
		T c = argObject.AddComponent<T>();
		if (argSetup != null) argSetup(c);
		return c;
	}
	static UILabel Label(string argName, GameObject argParent, string argText = "") {
		return Add<UILabel>(Node(argName, argParent), l => l.text = argText);
	}
	static UISlicedSprite Sprite(string argName, GameObject argParent, string argSprite) {
		return Add<UISlicedSprite>(Node(argName, argParent), s => s.spriteName = argSprite);
	}
	/// <summary>
	/// The UIButtonMessage is what makes Program.Screen list the object as a button, and a tap
	/// sends OnClick to it.
	/// </summary>
	static GameObject Button(string argName, GameObject argParent, GameObject argTarget, string argFunction) {
		GameObject go = Node(argName, argParent);
		Add<UIButtonMessage>(go, b => { b.target = argTarget; b.functionName = argFunction; });
		return go;
	}
	/// <summary>
	/// All menu buttons call RequestEquipment on the game manager. The GameStateValue beside them
	/// carries the menu state to switch to. gameManager must already be set.
	/// </summary>
	static GameObject MenuButton(string argName, GameObject argParent, MS argState) {
		GameObject go = Button(argName, argParent, gameManager, "RequestEquipment");
		Add<GameStateValue>(go, v => v.menuState = argState);
		return go;
	}
	// A menu panel: slides in for its states, out (and off) for the others.
	static GameObject Panel(string argName, params MS[] argStates) {
		GameObject go = Node(argName, menuLayer);
		go.transform.localPosition = new Vector3(0, -800, 0);
		Add<TweenPosition>(go, t => {
			t.from = new Vector3(0, -800, 0); t.to = Vector3.zero; t.duration = 0.25f; t.enabled = false;
			t.eventReceiver = go; t.callWhenFinished = "OnTweenComplete";
		});
		Add<UIHandleGameStateChange>(go, h => h.activeStates = argStates);
		return go;
	}
	/// <summary>
	/// The label is a child of the input object and carries the name-change handler. The input
	/// sends argFunction to that label object. argSetup may be null.
	/// </summary>
	static UIInput NameInput(string argName, GameObject argParent, string argLabel, string argFunction, Action<UIHandleUserNameChange> argSetup) {
		GameObject go = Node(argName, argParent);
		UILabel label = Label(argLabel, go);
		Add<UIHandleUserNameChange>(label.gameObject, argSetup);
		return Add<UIInput>(go, i => { i.label = label; i.eventReceiver = label.gameObject; i.functionName = argFunction; });
	}
	/// <summary>
	/// Templates are parented under the inactive Prefabs object, so they stay inactive in the
	/// hierarchy.
	/// </summary>
	static GameObject Prefab(string argName, string argTag) {
		GameObject go = Node(argName, prefabs);
		go.tag = argTag;
		return go;
	}
	/// <summary>
	/// Scales the object uniformly, adds a sphere collider (a trigger or not) and gives it a
	/// material named argMaterial in argColor.
	/// </summary>
	static void Body(GameObject argObject, float argScale, bool argTrigger, string argMaterial, Color argColor) {
		argObject.transform.localScale = Vector3.one * argScale;
		Add<SphereCollider>(argObject, c => c.isTrigger = argTrigger);
		Add<MeshRenderer>(argObject, r => r.sharedMaterial = new Material(argMaterial) { color = argColor });
	}
	static void Warning(GameObject argObject) {
		GameObject w = Node("Warning", argObject);
		Add<MeshRenderer>(w, r => r.sharedMaterial = new Material("Warning") { color = new Color(1, 0, 0, 0) });
		// Both ends of the tween are red with alpha 0, so the warning stays invisible until its
		// colours are changed. ignoreTimeScale false makes it follow the game's time scale.
		Add<TweenColor>(w, t => { t.style = UITweener.Style.PingPong; t.duration = 0.5f; t.ignoreTimeScale = false; t.from = t.to = new Color(1, 0, 0, 0); });
	}
	static GameObject Sound(string argName, float argLength) {
		GameObject go = Prefab(argName, "Untagged");
		// The clip is named after the prefab, and argLength is its length in seconds.
		Add<AudioSource>(go, a => a.clip = new AudioClip(argName, argLength));
		Add<AudioObjectBehavior>(go);
		return go;
	}
	/// <summary>
	/// Tokens are triggers scaled by 1.5 and tagged "Token", which is the tag Program.Screen lists.
	/// Each has a disabled scale tween and a CountDown text child. deathEvent starts empty and is
	/// overwritten only for the two spawner tokens.
	/// </summary>
	static GameObject Token(string argName, float argHealth, int argScore, Color argColor, GameObject argSound) {
		GameObject go = Prefab(argName, "Token");
		Body(go, 1.5f, true, argName, argColor);
		Add<TweenScale>(go, t => { t.enabled = false; t.ignoreTimeScale = false; });
		GameObject countDown = Node("CountDown", go);
		Add<TextMesh>(countDown);
		Add<MeshRenderer>(countDown, r => r.sharedMaterial = new Material("Font"));
		Add<TokenBehavior>(go, t => { t.health = argHealth; t.score = argScore; t.tokenDeathSoundEffectPrefab = argSound; t.deathEvent = ""; });
		return go;
	}

	// ---- Splash and Loading ----
	static void BuildSplash() {
		GameObject splash = Node("Splash Screen", null);
		Add<InitGameManagerSingleton>(splash);
		Add<SplashScreen>(splash);
		Add<MessengerHelper>(Node("Messenger Helper", null));
		Label("Splash Label", splash, "A 2D Arcade Game");
	}

	static void BuildLoading() {
		GameObject loading = Node("Loading Screen", null);
		Add<LoadingSceneBehavior>(loading);
		Label("Loading Label", loading, "Loading...");
	}

	// ---- Main ----
	static void BuildMain() {
		// Prefabs is deactivated at once, so every template built under it stays inactive.
		prefabs = Node("Prefabs", null);
		prefabs.SetActive(false);

		gameManager = Node("GameManager", null);
		// An empty array is set rather than leaving gamePrefabs unset.
		Add<GameManagerBehavior>(gameManager, g => g.gamePrefabs = new GameObject[0]);
		Add<InitGameManagerSingleton>(gameManager);
		Add<ScoreServerManager>(gameManager);
		Add<UpdateLeaderboardServer>(gameManager);
		Add<GarbageCollection>(gameManager);
		Add<ControlAdBehavior>(gameManager);

		GameObject mainCamera = Node("Main Camera", null);
		mainCamera.tag = "MainCamera";
		mainCamera.transform.position = new Vector3(0, 0, -10);
		// An orthographic size of 20 means a view 40 units tall, the same height as the board
		// collider and the Test scene's touch pad.
		Add<Camera>(mainCamera, c => c.orthographicSize = 20);
		Add<ShakeCamera>(Node("Camera Shake", null));

		BuildBoard();
		BuildUI();
	}

	static void BuildBoard() {
		// The pickup clip lasts 0.3 s and the explosion clip 0.8 s. The explosion also serves as
		// the skull's and the mini bomb's death sound.
		GameObject pickupSound = Sound("Pickup Sound", 0.3f), boomSound = Sound("Explosion Sound", 0.8f);

		// The bomb is tagged Player and, unlike the tokens, is a solid collider with a rigidbody.
		GameObject bomb = Prefab("Bomb", "Player");
		Body(bomb, 1.5f, false, "Bomb", Color.white);
		Add<Rigidbody>(bomb);
		Warning(bomb);
		Add<AxleBehavior>(Node("Axle", bomb));
		Add<BombTextureAnimation>(bomb, b => { b.numberOfTotalFrames = 4; b.offsets = new List<Vector2>(); });
		Add<CubeInput>(bomb, c => c.deathSoundEffect = boomSound);

		// Token health values: the cross gives 20, the life spawner 10 and the skull -40. The coin
		// scores 1 and the coin spawner 2.
		GameObject cross = Token("Health Cross", 20f, 0, new Color(0, 1, 1), pickupSound);
		GameObject coin = Token("Coin", 0f, 1, Color.yellow, pickupSound);
		GameObject cube = Token("Mega Cube", 0f, 0, Color.green, pickupSound);
		Add<ChanceCubeBehavior>(cube);
		GameObject scoreSpawner = Token("Coin Spawner", 0f, 2, Color.yellow, pickupSound);
		// The spawners name a death event; the other tokens keep the empty one.
		scoreSpawner.GetComponent<TokenBehavior>().deathEvent = "SpawnScoreSpawner";
		GameObject lifeSpawner = Token("Life Spawner", 10f, 0, new Color(0, 1, 1), pickupSound);
		lifeSpawner.GetComponent<TokenBehavior>().deathEvent = "SpawnLifeSpawner";
		GameObject skull = Token("Red Skull", -40f, 0, Color.red, boomSound);
		// A trigger of radius 2 around each skull, tagged CloseCall, with a one-second particle
		// effect.
		GameObject zone = Node("Close Call Zone", skull);
		zone.tag = "CloseCall";
		Add<SphereCollider>(zone, c => { c.isTrigger = true; c.radius = 2f; });
		GameObject effect = Node("Close Call Effect", zone);
		Add<ParticleSystem>(effect, p => p.duration = 1f);
		Add<CloseCallBehavior>(zone, c => { c.closeCallEffect = effect; c.soundEffectPrefab = pickupSound; });

		// Both helper tags start with "PlayerHelper", so Program.Screen lists the helpers under
		// their full tags.
		GameObject miniBomb = Prefab("Mini Bomb", "PlayerHelper - Bombs");
		Body(miniBomb, 0.8f, false, "Mini Bomb", Color.green);
		Add<Rigidbody>(miniBomb);
		Warning(miniBomb);
		Add<HelperBehavior>(miniBomb, h => h.deathSoundEffect = boomSound);
		GameObject coinHelper = Prefab("Coin Bomb", "PlayerHelper - Coins");
		Body(coinHelper, 0.8f, false, "Coin Bomb", Color.yellow);
		Add<Rigidbody>(coinHelper);
		Warning(coinHelper);
		Add<HelperBehavior>(coinHelper, h => h.defaultSpawnCoinDelay = 0.1f);

		GameObject line = Prefab("Line", "Untagged");
		Add<LineRenderer>(line, r => r.sharedMaterial = new Material("Barrier"));
		// This child is why Program.Screen counts barrier segments as childCount - 1.
		GameObject countDown = Node("Death CountDown", line);
		Add<TextMesh>(countDown);
		Add<MeshRenderer>(countDown, r => r.sharedMaterial = new Material("Font"));
		Add<LineBehavior>(line, l => l.deathCountDown = countDown);

		GameObject board = Node("Board", null);
		Add<MeshRenderer>(board, r => r.sharedMaterial = new Material("BackMaterialPaper"));
		Add<GameBoardBackgroundBehavior>(board);
		// The collider is 23 by 40 units and sits at z = 5, behind the plane the bodies move in,
		// with the camera at z = -10.
		Add<BoxCollider>(board, c => { c.size = new Vector3(23, 40, 0.2f); c.center = new Vector3(0, 0, 5); });
		Add<LineManager>(board, l => l.linePrefab = line);
		// lineManager points to the board itself, the object that carries the LineManager.
		Add<OnTouchDown>(board, t => t.lineManager = board);
		Add<GameClockBehavior>(board);

		GameObject walls = Node("Walls", null);
		GameObject[] sides = new GameObject[4];
		string[] names = { "Left Wall", "Right Wall", "Top Wall", "Bottom Wall" };
		// The walls are created in the order left, right, top, bottom, and WallPlacementBehavior
		// is handed them by that same index.
		for (int i = 0; i < 4; i++) {
			sides[i] = Node(names[i], walls);
			Add<BoxCollider>(sides[i]);
		}
		Add<WallPlacementBehavior>(walls, w => { w.left = sides[0]; w.right = sides[1]; w.top = sides[2]; w.bottom = sides[3]; });

		// Only one bomb at a time; maxNumOfTokens and its default are both set to 1.
		Add<BombCollectionManager>(Node("Bomb Collection", null), b => {
			b.tokenPrefabs = new[] { bomb }; b.maxNumOfTokens = b.defaultMaxNumOfToken = 1; b.defaultSpawnDelay = 0.5f;
		});
		GameObject tokens = Node("Token Collection", null);
		Add<TokenCollectionManager>(tokens, t => {
			// The coin is listed twice, so it fills two of the six prefab slots.
			t.tokenPrefabs = new[] { cross, coin, coin, cube, scoreSpawner, lifeSpawner };
			// At most four tokens at once, 1.5 s apart, each removed after 12 s.
			t.maxNumOfTokens = t.defaultMaxNumOfToken = 4; t.defaultSpawnDelay = 1.5f; t.tokenTimedDeath = true; t.tokenLifespan = 12f;
		});
		// The powerup manager sits on the same object as the token collection.
		Add<PowerupTokenCollectionManager>(tokens, p => p.powerupTokenPrefabs = new[] { coin, cross });
		GameObject skulls = Node("Skull Collection", null);
		Add<TokenCollectionManager>(skulls, t => {
			// At most two skulls at once, 3 s apart.
			t.tokenPrefabs = new[] { skull }; t.maxNumOfTokens = t.defaultMaxNumOfToken = 2; t.defaultSpawnDelay = 3f;
		});
		Add<DeathTokenCollectionBehavior>(skulls);
		Add<HelperCollectionManager>(Node("Helper Collection", null), h => { h.tokenPrefabs = new[] { miniBomb, coinHelper }; h.coinPrefab = coin; });

		GameObject gear = Node("Equipment Users", null);
		// Each item type gets its own component. The health items heal 25 and 50 percent.
		Add<UseHealthEquipment>(gear, u => { u.itemType = GameManager.StoreItemType.LifeExtender; u.healPercent = 25; });
		Add<UseHealthEquipment>(gear, u => { u.itemType = GameManager.StoreItemType.MegaLifeExtender; u.healPercent = 50; });
		Add<UseDeathKillerEquipment>(gear, u => u.itemType = GameManager.StoreItemType.DeathKiller);
		Add<UseDeathKillerEquipment>(gear, u => u.itemType = GameManager.StoreItemType.MegaDeathKiller);
	}

	static void BuildUI() {
		GameObject uiRoot = Node("UI Root", null);
		GameObject uiCamera = Node("UI Camera", uiRoot);
		Add<Camera>(uiCamera, c => c.orthographicSize = 1);
		// menuLayer is set here, before the first Panel call, which parents every panel under it.
		menuLayer = Node("Menu Layer", uiCamera);
		GameObject gm = gameManager;

		// Loading: the tips hold the screen, then LoadingFinished asks for the main menu.
		GameObject loadingPanel = Panel("Loading Panel", MS.Loading);
		GameObject tips = Node("Loading Tips", loadingPanel);
		UILabel tip = Label("Tip Label", tips);
		Add<LoadingTips>(tips, l => { l.tipLabel = tip; l.target = gm; });
		// Unlike the panel tweens, this 3 s scale tween is left enabled. When it ends it calls
		// LoadingFinished on the tips object.
		Add<TweenScale>(tips, t => { t.duration = 3f; t.eventReceiver = tips; t.callWhenFinished = "LoadingFinished"; });

		GameObject main = Panel("Main Menu Panel", MS.MainMenu);
		Add<GUIBackgroundColorTint>(Sprite("Main Menu Background", main, "Background").gameObject);
		Add<MainMenuBombBlinkBehavior>(Node("Main Menu Bomb", main), b => b.bombSprite = Add<UISprite>(b.gameObject));
		Add<UpdateHighDistanceGui>(Label("Best Scores Label", main).gameObject);
		Add<UpdateTotalScoreGui>(Label("Coins On Hand Label", main).gameObject);
		Add<UpdateLevelGui>(Label("Player Level Label", main).gameObject);
		Add<VersionInfo>(Label("Version Label", main).gameObject);
		Button("Normal Button", main, gm, "RequestNormalGame");
		Button("Hard Button", main, gm, "RequestHardGame");
		Button("Leaderboard Button", main, gm, "RequestLeaderboard");
		Button("Stats Button", main, gm, "RequestPlayerStats");
		MenuButton("Equipment Button", main, MS.EquipmentMain);
		MenuButton("Backgrounds Button", main, MS.EquipmentBackground);
		MenuButton("Settings Button", main, MS.Settings);
		GameObject bottom = Node("Bottom Buttons", main);
		Button("Help Button", bottom, gm, "RequestHelp");
		Button("Credits Button", bottom, gm, "RequestCredits");
		GameObject donate = Button("Play Store Button", bottom, gm, "RequestPlayStoreMenu");
		// The play store button can pulse to 1.1 times its size, but its tween starts disabled.
		Add<TweenScale>(donate, t => { t.style = UITweener.Style.PingPong; t.to = Vector3.one * 1.1f; t.enabled = false; });
		Add<DonateButtonBehavior>(donate);
		Add<MainMenuAdButtonsLayoutBehavior>(main, m => m.bottomButtons = bottom);

		GameObject first = Panel("First Time Panel", MS.FirstTime);
		Label("First Time Prompt Label", first, "Welcome! Enter your name:");
		UILabel warning = Label("Name Warning Label", first);
		// Name submissions go to the game manager, and invalid names are reported in the warning
		// label above.
		NameInput("First Time Input", first, "First Time Name Label", "OnFirstTimeSubmit", u => { u.firstTimeEventListener = gm; u.invalidNameWarningLabel = warning; });

		GameObject help = Panel("Help Panel", MS.GameHelp);
		Label("Help Label", help, "Swipe to draw barriers. Keep Bobby bouncing, grab coins and crosses, dodge red skulls.");
		Button("Help Back Button", help, gm, "RequestMainMenu");
		GameObject credits = Panel("Credits Panel", MS.Credits);
		Label("Credits Label", credits, "Made with Unity and NGUI.");
		Button("Credits Back Button", credits, gm, "RequestMainMenu");

		GameObject stats = Panel("Stats Panel", MS.PlayerStats);
		Add<PlayerStatsInfoBehavior>(stats, p => { p.playerStatsInfo = Label("Stats Label", stats); p.uniqueIDInfo = Label("Service ID Label", stats); });
		// No setup is given, so the handler keeps its default values here.
		NameInput("Stats Name Input", stats, "Stats Name Label", "OnSubmit", null);
		Button("Stats Back Button", stats, gm, "RequestMainMenu");

		GameObject settings = Panel("Settings Panel", MS.Settings);
		GameObject audio = Node("Audio Button", settings);
		Add<AudioControlBehavior>(audio, a => a.audioIcon = Sprite("Audio Icon", audio, "AudioOn"));
		Button("Reset Stats Button", settings, gm, "ResetGameStats");
		Button("Debug Button", settings, gm, "ToggleDebug");
		Button("Support Button", settings, gm, "ContactSupport");
		Button("Settings Back Button", settings, gm, "RequestMainMenu");
		GameObject debug = Node("Debug Panel", settings);
		// The debug panel is a plain child of the settings panel and has no state handler of its
		// own.
		Add<DebugPanelBehavior>(debug, d => { d.deviceInfo = Label("Device Info Label", debug).gameObject; d.UICamera = uiCamera; });

		BuildStores(gm);
		BuildLeaderboard(gm);
		BuildRound(gm);

		GameObject playStore = Panel("Play Store Panel", MS.PlayStore);
		Add<GooglePlayPanelBehavior>(playStore, g => {
			g.bannerText = Label("Donation Thanks Label", playStore, "Thank you for your donation!");
			g.bannerBack = Sprite("Donation Thanks Back", playStore, "Banner");
		});
		// Each amount gives a button that sends OnDonate plus the amount to the play store panel;
		// "Donate 99 Button" sends OnDonate99.
		foreach (string amount in new[] { "99", "200", "500", "1000" }) Button("Donate " + amount + " Button", playStore, playStore, "OnDonate" + amount);
		Button("Rate Button", playStore, playStore, "OnRate");
		Button("Play Store Back Button", playStore, gm, "RequestMainMenu");

		// The reminder is not built with Panel: it sits under the UI camera with no tween or state
		// handler. Program.Screen finds it through UserRemindersPanelBehavior.
		GameObject reminder = Node("Reminder Panel", uiCamera);
		Label("Reminder Label", reminder, "Enjoying the game? Please rate it!");
		Add<UserRemindersPanelBehavior>(reminder);
		Button("Reminder Rate Button", reminder, reminder, "OnRate");
		Button("Reminder Later Button", reminder, reminder, "OnDelayRate");
		Button("Reminder Never Button", reminder, reminder, "OnNeverRate");
	}

	/// <summary>
	/// The buy button is always made; the equip button only when argEquip is true, and equip is
	/// null otherwise. Both get a "Button" sprite, but since they carry UIButtonMessage,
	/// Program.Screen lists them as buttons. argSet receives the pair.
	/// </summary>
	static void StoreButtons(GameObject argEntry, string argName, bool argEquip, Action<GameObject, GameObject> argSet) {
		GameObject buy = Button(argName + " Buy Button", argEntry, argEntry, "BuyButtonClicked");
		Add<UISlicedSprite>(buy, s => s.spriteName = "Button");
		GameObject equip = argEquip ? Button(argName + " Equip Button", argEntry, argEntry, "EquipButtonClicked") : null;
		if (equip != null) Add<UISlicedSprite>(equip, s => s.spriteName = "Button");
		argSet(buy, equip);
	}

	static void BuildStores(GameObject argGm) {
		// One panel serves both the Equipment and EquipmentMain states.
		GameObject store = Panel("Equipment Panel", MS.Equipment, MS.EquipmentMain);
		Add<UpdateTotalScoreGui>(Label("Equipment Coins Label", store).gameObject);
		Color on = Color.green, off = new Color(0.5f, 0.5f, 0.5f), disabled = Color.red;
		// Columns are name, item type, price and cooldown in seconds. The casts below expect
		// exactly an int price and a float cooldown.
		object[,] gear = {
			{ "Life Extender", GameManager.StoreItemType.LifeExtender, 50, 10f },
			{ "Mega Life Extender", GameManager.StoreItemType.MegaLifeExtender, 150, 20f },
			{ "Death Killer", GameManager.StoreItemType.DeathKiller, 100, 10f },
			{ "Mega Death Killer", GameManager.StoreItemType.MegaDeathKiller, 250, 30f } };
		for (int i = 0; i < gear.GetLength(0); i++) {
			string name = (string)gear[i, 0];
			GameObject entry = Node(name + " Item", store);
			// The callback runs inside StoreButtons before the loop moves on, so the captured i
			// still indexes this row when gear is read.
			StoreButtons(entry, name, true, (buy, equip) => Add<StoreItemBehavior>(entry, s => {
				// Spaces are removed from the name, so "Mega Life Extender" becomes
				// "MegaLifeExtender".
				s.itemUniqueName = name.Replace(" ", ""); s.itemType = (GameManager.StoreItemType)gear[i, 1];
				s.defaultPrice = s.itemPrice = (int)gear[i, 2]; s.itemCooldown = (float)gear[i, 3]; s.itemMaxQuantity = 10;
				s.equipButtonLabel = Label(name + " Equip Label", entry).transform; s.equipButtonBackground = equip.transform;
				s.quantityLabel = Label(name + " Quantity Label", entry).transform; s.buyButtonLabel = Label(name + " Price Label", entry).transform;
				s.coolDownLabel = Label(name + " Cooldown Label", entry).transform; s.buyButtonBackground = buy.transform;
				s.enabledColor = on; s.unequippedColor = off; s.disabledColor = disabled;
			}));
		}
		GameObject mult = Node("Distance Multiplier Item", store);
		// argEquip is false, so no equip button is made and the callback ignores the null equip.
		StoreButtons(mult, "Distance Multiplier", false, (buy, equip) => Add<StoreItemDistMultBehavior>(mult, s => {
			s.itemUniqueName = "DistanceMultiplier"; s.itemType = GameManager.StoreItemType.DistanceMultiplier;
			s.quantityLabel = Label("Distance Multiplier Quantity Label", mult).transform; s.buyButtonLabel = Label("Distance Multiplier Price Label", mult).transform;
			s.levelWarningLabel = Label("Distance Multiplier Warning Label", mult).transform; s.buyButtonBackground = buy.transform;
			s.enabledColor = on; s.disabledColor = disabled;
		}));
		Button("Equipment Back Button", store, argGm, "RequestMainMenu");

		GameObject backs = Panel("Backgrounds Panel", MS.EquipmentBackground);
		Add<UpdateTotalScoreGui>(Label("Backgrounds Coins Label", backs).gameObject);
		// Builds one entry for each BackgroundType value, in declaration order.
		StoreItemBehaviorBackground.BackgroundType[] types = (StoreItemBehaviorBackground.BackgroundType[])Enum.GetValues(typeof(StoreItemBehaviorBackground.BackgroundType));
		for (int i = 0; i < types.Length; i++) {
			StoreItemBehaviorBackground.BackgroundType type = types[i];
			// Drops the "BackMaterial" part of the name, so BackMaterialPaper becomes "Paper".
			string name = type.ToString().Replace("BackMaterial", "");
			GameObject entry = Node(name + " Background Item", backs);
			// Integer division gives these required levels and prices: i = 0 gives level 1 at 0
			// coins, i = 1 level 2 at 100, i = 2 level 2 at 200, and i = 3 level 3 at 300.
			int level = (i + 1) / 2 + 1, price = i == 0 ? 0 : 100 * i;
			StoreButtons(entry, name, true, (buy, equip) => Add<StoreItemBehaviorBackground>(entry, s => {
				s.itemUniqueName = "Background" + name; s.itemType = type; s.itemMaxQuantity = 1;
				s.defaultPrice = s.itemPrice = price; s.itemRequiredLevel = level;
				// The Paper background starts bought and equipped, matching the BackMaterialPaper
				// material the board is built with.
				if (type == StoreItemBehaviorBackground.BackgroundType.BackMaterialPaper) { s.itemQuantity = s.totalItemsPurchased = 1; s.itemIsEquipped = true; }
				s.equipButtonLabel = Label(name + " Equip Label", entry).transform; s.equipButtonBackground = equip.transform;
				s.quantityLabel = Label(name + " Quantity Label", entry).transform; s.buyButtonLabel = Label(name + " Price Label", entry).transform;
				s.buyButtonBackground = buy.transform;
				s.enabledColor = on; s.unequippedColor = off; s.disabledColor = disabled;
			}));
		}
		Button("Backgrounds Back Button", backs, argGm, "RequestMainMenu");
	}

	static void BuildLeaderboard(GameObject argGm) {
		// The template for leaderboard rows; the scroll view gets it as tenItemPrefab.
		GameObject group = Prefab("Rank Group", "Untagged");
		Label("Names Label", group);
		Label("Ranks Label", group);
		Label("Scores Label", group);
		Label("Server Fail Label", group, "Unable to reach the leaderboard server.\nPlease try again later.");

		GameObject panel = Panel("Leaderboard Panel", MS.Leaderboard);
		UILabel sub = Label("Leaderboard Heading Label", panel);
		UIPopupList type = Add<UIPopupList>(Node("Leaderboard Type", panel), p => {
			// The select command chooses an entry by this exact text, including the dashes.
			p.items = new List<string> { "- Your Rank -", "- Top Players -", "- High Scores -" }; p.selection = "- Your Rank -";
		});
		UIPopupList time = Add<UIPopupList>(Node("Leaderboard Time", panel), p => {
			p.items = new List<string> { "- All Time -", "- Weekly -", "- Daily -" }; p.selection = "- All Time -";
		});
		// The checkbox sends OnSelectionChange. It and both lists report to the scroll object,
		// which holds UpdateLeaderboardGuiv2.
		UICheckbox hard = Add<UICheckbox>(Node("Hard Mode Checkbox", panel), c => c.functionName = "OnSelectionChange");
		GameObject scroll = Node("Leaderboard Scroll", panel);
		GameObject grid = Node("Leaderboard Grid", scroll);
		// Rows are laid out 300 units apart.
		Add<UIGrid>(grid, g => g.cellHeight = 300);
		Add<UIDraggablePanel>(scroll);
		Add<UpdateLeaderboardGuiv2>(scroll, u => {
			u.leaderboardType = type.gameObject; u.leaderboardTime = time.gameObject; u.gameModeCheckbox = hard.gameObject;
			u.tenItemPrefab = group; u.uiGrid = grid; u.subHeading = sub;
		});
		type.eventReceiver = time.eventReceiver = hard.eventReceiver = scroll;
		Button("Leaderboard Back Button", panel, argGm, "RequestMainMenu");
	}

	static void BuildRound(GameObject argGm) {
		// The HUD is shown both while playing and while paused.
		GameObject hud = Panel("HUD Panel", MS.GameActive, MS.GamePaused);
		Add<UpdateDistanceGui>(Label("Distance Label", hud).gameObject);
		Add<UpdateScoreGui>(Label("Coins Label", hud).gameObject);
		Add<UpdateCloseCallGui>(Label("Close Calls Label", hud).gameObject);
		Add<UpdateMultiplierGui>(Label("Multiplier Label", hud).gameObject);
		Add<UpdateGameModeLabel>(Label("Mode Label", hud).gameObject);
		GameObject health = Node("Health Bar", hud);
		Add<UISlider>(health);
		Add<TweenScale>(health, t => t.enabled = false);
		Add<UpdateHealthGui>(health);
		Add<PauseButtonBehavior>(Button("Pause Button", hud, argGm, "RequestPauseToggle"));
		GameObject equipment = Button("Use Equipment Button", hud, null, "StartCooldown");
		// Each icon group gets a sprite named after it, so "MegaLife" uses "MegaLifeIcon".
		foreach (string icon in new[] { "Life", "MegaLife", "Death", "MegaDeath" }) Add<UISprite>(Node(icon + " Icon Group", equipment), s => s.spriteName = icon + "Icon");
		Add<EquipmentButtonBehavior>(equipment, e => {
			e.ul = Label("Equipment Count Label", equipment); e.buttonBackground = Sprite("Equipment Button Background", equipment, "Button").gameObject;
			e.enabledColor = Color.green; e.disabledColor = Color.red;
		});

		GameObject pause = Panel("Pause Panel", MS.GamePaused);
		Label("Paused Label", pause, "Paused");
		Button("Resume Button", pause, argGm, "RequestPauseToggle");
		Button("Quit Round Button", pause, argGm, "RequestGameQuit");

		GameObject over = Panel("Game Over Panel", MS.GameOver);
		Label("Game Over Label", over, "Game Over");
		GameObject tally = Node("Score Tally", over);
		// Four labels under the tally are handed to UITweenGameScore for the final score, coins,
		// level and the distance still needed for the next level.
		Add<UITweenGameScore>(tally, t => {
			t.distanceLabel = Label("Final Score Label", tally); t.coinLabel = Label("Final Coins Label", tally);
			t.playerLevelLabel = Label("Final Level Label", tally); t.playerDistForNextLevelLabel = Label("Level Up Distance Label", tally);
		});
		Add<UpdateHighDistanceGuiGameOverScreen>(Label("New High Score Label", over, "New High Score!").gameObject);
		Add<UpdatePlayerLevelUpGuiGameOverScreen>(Label("Level Up Label", over, "Level Up!").gameObject);
		Button("Play Again Button", over, argGm, "RequestCurrentGame");
		Button("Game Over Menu Button", over, argGm, "RequestMainMenu");
		Button("Game Over Leaderboard Button", over, argGm, "RequestLeaderboard");
	}

	// ---- Test ----
	static void BuildTest() {
		// The Test scene gets its own camera, set up like the Main scene's so that both views
		// match.
		GameObject camera = Node("Main Camera", null);
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		Add<Camera>(camera, c => c.orthographicSize = 20);
		GameObject root = Node("Test Panel", null);
		Add<ScoreServerManager>(root);
		Add<ScoreServerPlayerManager>(root, s => s.testLabel = Label("Test Label", root));
		// All three conversion checkboxes start checked.
		UICheckbox toWorld = Add<UICheckbox>(Node("Screen To World Checkbox", root), c => c.isChecked = true);
		UICheckbox toViewport = Add<UICheckbox>(Node("Screen To Viewport Checkbox", root), c => c.isChecked = true);
		UICheckbox viewportToWorld = Add<UICheckbox>(Node("Viewport To World Checkbox", root), c => c.isChecked = true);
		GameObject pad = Node("Touch Pad", null);
		// The pad is 24 by 40 units and has no renderer, so only its collider and behaviours
		// matter. OnTouchDown is pointed at the pad itself.
		Add<BoxCollider>(pad, c => c.size = new Vector3(24, 40, 0.2f));
		Add<TestingScreenToWorld>(pad, t => {
			t.posLabel = Label("Position Label", root); t.screenToWorld = toWorld; t.screenToViewPort = toViewport; t.viewPortToWorld = viewportToWorld;
		});
		Add<OnTouchDown>(pad, t => t.lineManager = pad);
		GameObject wellenor = Node("Wellenor Test", root);
		Add<WellenorTestBehavior>(wellenor, w => w.labelToUpdate = Label("Wellenor Label", root));
		// The button sends UpdateMe to the test object, which writes to the label given to it
		// above.
		Button("Wellenor Button", root, wellenor, "UpdateMe");
	}
}
