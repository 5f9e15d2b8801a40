// Test helper: a fresh run of the game (engine, Messenger, GameManager, PlayerPrefs file, ads,
// billing) per test, the score service stand-in on a free loopback port behind https_proxy (its
// authority written where tests.runsettings points SSL_CERT_FILE), and the example's own input
// commands to drive it.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameRun
{
	public static readonly int Port;
	public static ScoreService Service;

	static GameRun() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + Port);
		ScoreService.WriteAuthority(Environment.GetEnvironmentVariable("SSL_CERT_FILE"));
		Environment.SetEnvironmentVariable("no_proxy", "");
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
	}

	// A new install: no saved prefs (unless argKeepPrefs), a new score service (or none).
	public static void Fresh(bool argService = true, bool argKeepPrefs = false) {
		string prefs = Path.Combine(Path.GetTempPath(), "bombs-tests-prefs.txt");
		if (!argKeepPrefs && File.Exists(prefs)) File.Delete(prefs);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
		Runtime.Reset();
		Messenger.Cleanup();
		typeof(GameManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		AdMobUnityPlugin.banner = null;
		AdMobUnityPlugin.shown = AdMobUnityPlugin.stopped = false;
		AndroidPurchases.purchased = false;
		if (Service != null) Service.Stop();
		Service = null;
		if (argService) {
			Service = new ScoreService();
			Service.Start(Port);
		}
		UnityEngine.Random.seed = 7;
	}

	// Loads a scene and waits argSeconds of game time.
	public static void Load(string argScene, float argSeconds) {
		Application.LoadLevel(argScene);
		Wait(argSeconds);
	}

	// Main, past the loading screen, with a player named argName on the main menu.
	public static void MainMenu(string argName = "Bobby") {
		Load("Main", 3.2f);
		Do("type First Time Input " + argName, "wait 0.5", "tap Help Back Button", "wait 0.5");
	}

	public static string Do(params string[] argLines) {
		string said = "";
		foreach (string line in argLines) said += Program.Execute(line);
		return said;
	}

	public static void Wait(float argSeconds) { Do("wait " + argSeconds.ToString(CultureInfo.InvariantCulture)); }

	public static GameObject Find(string argName) {
		GameObject go = GameObject.Find(argName);
		Assert.True(go != null, "no active object " + argName);
		return go;
	}

	public static string Label(string argName) { return Find(argName).GetComponent<UILabel>().text; }

	public static T Get<T>(string argName) where T : Component { return Find(argName).GetComponent<T>(); }

	// The player record as GameManager saved it in PlayerPrefs.
	public static GameManager.PlayerRecord SavedRecord() {
		byte[] data = Convert.FromBase64String(PlayerPrefs.GetString("PlayerRecord"));
		return (GameManager.PlayerRecord)new BinaryFormatter().Deserialize(new MemoryStream(data));
	}

	// The player record the score service keeps for a player (setPlayerData), unpacked as the game does.
	public static GameManager.PlayerRecord ServerRecord(string argId) {
		string xml = Service.Handle("getPlayerData", new Dictionary<string, string> { { "username", argId }, { "key", "playerRecord" } });
		string value = System.Xml.Linq.XElement.Parse(xml).Element("playerRecord").Value;
		byte[] data = ZipUtilities.Decompress(Convert.FromBase64String(value));
		return (GameManager.PlayerRecord)new BinaryFormatter().Deserialize(new MemoryStream(data));
	}

	// The destroyed objects whose handlers the Messenger still holds.
	public static IEnumerable<string> DeadListeners() {
		Dictionary<string, Delegate> table = (Dictionary<string, Delegate>)typeof(Messenger).GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		foreach (KeyValuePair<string, Delegate> e in table) {
			foreach (Delegate d in e.Value.GetInvocationList()) {
				UnityEngine.Object target = d.Target as UnityEngine.Object;
				if (!ReferenceEquals(target, null) && target == null) yield return e.Key + " " + target.GetType().Name;
			}
		}
	}

	// Captures what the game prints while argAction runs.
	public static string Output(Action argAction) {
		TextWriter old = Console.Out;
		StringWriter capture = new StringWriter();
		Console.SetOut(capture);
		try { argAction(); } finally { Console.SetOut(old); }
		return capture.ToString();
	}
}

public static class Rounds
{
	// A Normal round in which the bomb is credited argCoins coins and argDistance of travel (as the
	// board's pickups and the bomb's moves would report them), quit from the pause menu, back to the
	// main menu.
	public static void Finish(int argCoins = 0, float argDistance = 0f) {
		GameRun.Do("tap Normal Button", "wait 0.5");
		if (argCoins != 0) Messenger.Broadcast<int>("ScoreChange", argCoins);
		if (argDistance != 0) Messenger.Broadcast<float, UnityEngine.Vector3>("DistanceChange", argDistance, UnityEngine.Vector3.zero);
		GameRun.Do("key escape", "wait 0.5", "key escape", "wait 0.5", "tap Game Over Menu Button", "wait 0.5");
	}
}
