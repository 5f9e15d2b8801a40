// The host's part: registers the scenes, loads the first one, runs frames of 0.02 s and reads the
// user's actions from standard input, one a line (see the README); "show" prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Length of one simulated frame in seconds. The wait command turns seconds into a whole number
	/// of frames with it, so "wait 0.1" runs 0.1 / 0.02 = 5 frames.
	/// </summary>
	public const float Frame = 0.02f;

	public static void Main(string[] args) {
		// Float text, such as Time.time and the alpha values that Screen prints, always comes out
		// with a dot as the decimal separator, whatever the machine's culture.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		// A fixed seed makes the random values repeat from run to run, so the same input lines
		// give the same screens.
		UnityEngine.Random.seed = 20130611;
		// The scene builders must be registered before LoadLevel looks one up by name. The first
		// command-line argument picks the starting scene, and "Splash" is the default.
		Scenes.Register();
		Application.LoadLevel(args.Length > 0 ? args[0] : "Splash");
		string line;
		// Runs until the game quits or standard input ends. Blank lines are skipped, and every
		// other line is trimmed before it is executed.
		while (!Application.hasQuit && (line = Console.ReadLine()) != null) {
			if (line.Trim().Length > 0) Console.Write(Execute(line.Trim()));
		}
	}

	public static void Frames(int argCount) {
		// Stops early once the application has quit, so a long wait never runs frames after a
		// quit.
		for (int i = 0; i < argCount && !Application.hasQuit; i++) Host.RunFrame(Frame);
	}

	// Finds the longest leading words of argText that name an active object; the rest is returned.
	static GameObject Named(string argText, out string argRest) {
		// The text is split on single spaces and shortened one word at a time from the end. For
		// "Play Again Button", "Play Again Button" is tried first, so the longest matching name
		// wins and argRest is empty. If no prefix matches, both the result and argRest are null.
		string[] words = argText.Split(' ');
		for (int n = words.Length; n > 0; n--) {
			GameObject go = GameObject.Find(string.Join(" ", words.Take(n)));
			if (go != null) {
				argRest = string.Join(" ", words.Skip(n));
				return go;
			}
		}
		argRest = null;
		return null;
	}

	// Runs one input line; what it has to say (a screen, an error) is returned.
	public static string Execute(string argLine) {
		// The verb is the first word and rest is the trimmed remainder. For the four object verbs,
		// rest is later narrowed to the words after the object's name.
		string verb = argLine.Split(' ')[0], rest = argLine.Substring(verb.Length).Trim(), tail;
		GameObject target = null;
		// Only these verbs name an object. An unknown name returns a message at once and runs no
		// frame.
		if (verb == "tap" || verb == "type" || verb == "select" || verb == "check") {
			target = Named(rest, out tail);
			if (target == null) return "no active object named in: " + rest + "\n";
			rest = tail;
		}
		switch (verb) {
		case "wait":
			// Rounds the given seconds to whole frames and returns without the extra frame the
			// other commands run. Text that is not a number makes float.Parse throw.
			Frames((int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Frame));
			return "";
		case "tap":
			// DontRequireReceiver means an object without an OnClick handler is not an error.
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			break;
		case "type":
			// The object is selected first and then gets the text followed by a newline.
			target.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnInput", rest + "\n", SendMessageOptions.DontRequireReceiver);
			break;
		case "select":
			// The target has to carry a UIPopupList. The rest of the line is used as the selection
			// text as it stands.
			target.GetComponent<UIPopupList>().selection = rest;
			break;
		case "check":
			// Only the exact word "on" checks the box; any other text unchecks it.
			target.GetComponent<UICheckbox>().isChecked = rest == "on";
			break;
		case "swipe": {
			// Expects four numbers: from x, from y, to x, to y.
			float[] p = rest.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
			Vector2 from = new Vector2(p[0], p[1]), to = new Vector2(p[2], p[3]);
			Touch(from, TouchPhase.Began);
			// Ten evenly spaced Moved touches follow the Began touch. "swipe 0 0 100 0" moves to x
			// = 10, 20, …, 100. Each touch runs its own frame, so a swipe takes 12 frames, and no
			// extra frame runs afterwards.
			for (int i = 1; i <= 10; i++) Touch(from + (to - from) * (i / 10f), TouchPhase.Moved);
			Touch(to, TouchPhase.Ended);
			return "";
		}
		case "key":
			// Escape is the only key that can be sent.
			if (rest != "escape") return "unknown key: " + rest + "\n";
			// No touches are passed, only the Escape key, for the next frame.
			Host.SetInput(null, KeyCode.Escape);
			break;
		case "background":
		case "foreground":
			// "background" pauses the game and "foreground" resumes it.
			Host.SendPause(verb == "background");
			break;
		case "show":
			// Prints the current screen without advancing time.
			return Screen();
		default:
			return "unknown command: " + argLine + "\n";
		}
		// Every command that falls through the switch runs exactly one frame, so its effect is
		// handled before the next line is read.
		Frames(1);
		return "";
	}

	/// <summary>
	/// Sets a single touch and runs one frame, so each phase is seen in a frame of its own.
	/// </summary>
	static void Touch(Vector2 argPosition, TouchPhase argPhase) {
		Host.SetInput(new[] { new Touch { position = argPosition, phase = argPhase } });
		Frames(1);
	}

	/// <summary>
	/// Keeps a multi-line label on one output line; "Game\nOver" prints as "Game / Over".
	/// </summary>
	static string Text(string argText) { return argText.Replace("\n", " / "); }

	// Every active panel with its widgets, the ad banner, and the board.
	public static string Screen() {
		StringBuilder sb = new StringBuilder();
		GameManager.GameStateRecord state = GameManager.GameState;
		sb.AppendFormat("=== screen: {0} t={1:0.00}s state={2}/{3} timeScale={4}\n", Application.loadedLevelName, Time.time, state.gameState, state.menuState, Time.timeScale);
		// In the Main scene, only objects that carry a state-driven panel handler or the reminder
		// behaviour count as panels. In any other scene, the panels list is replaced by every root
		// object.
		IEnumerable<GameObject> panels = UnityEngine.Object.FindObjectsOfType(typeof(UIHandleGameStateChange)).Cast<Component>().Select(c => c.gameObject)
			.Concat(UnityEngine.Object.FindObjectsOfType(typeof(UserRemindersPanelBehavior)).Cast<Component>().Select(c => c.gameObject));
		if (Application.loadedLevelName != "Main") {
			panels = UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
		}
		foreach (GameObject panel in panels) {
			sb.Append("[").Append(panel.name).Append("]\n");
			List<string> buttons = new List<string>();
			Widgets(panel.transform, sb, buttons);
			// Button names are gathered from the whole panel subtree and printed on one line after
			// its widgets.
			if (buttons.Count > 0) sb.Append("  buttons: ").Append(string.Join(", ", buttons)).Append("\n");
		}
		// The ads line appears only after a banner has been set. Stopped takes precedence over
		// shown, and shown over hidden.
		if (AdMobUnityPlugin.banner != null) {
			sb.AppendFormat("[Ads] {0} at {1}: {2}\n", AdMobUnityPlugin.banner, AdMobUnityPlugin.position, AdMobUnityPlugin.stopped ? "stopped" : AdMobUnityPlugin.shown ? "shown" : "hidden");
		}
		GameObject board = GameObject.Find("Board");
		if (board != null) {
			sb.Append("[Board] background ").Append(board.renderer.sharedMaterial.name).Append("\n");
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()) {
				string tag = t.gameObject.tag;
				// Player and Token tags and any tag starting with "PlayerHelper" match the bomb,
				// token and helper prefabs built in Scenes.
				if (tag == "Player" || tag == "Token" || tag.StartsWith("PlayerHelper")) {
					sb.AppendFormat("  {0,-22} {1,-24} at {2}\n", tag, t.name, t.position);
				}
				LineRenderer line = t.GetComponent<LineRenderer>();
				if (line != null) {
					// One child is subtracted because the Line prefab is built with a "Death
					// CountDown" child. A line with no points prints zero vectors for its ends.
					sb.AppendFormat("  Barrier {0}: {1} segments, {2} points, alpha {3:0.00}, from {4} to {5}\n", t.name, t.childCount - 1, line.points.Count,
						line.startColor.a, line.points.Count > 0 ? line.points[0] : Vector3.zero, line.points.Count > 0 ? line.points.Last() : Vector3.zero);
				}
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Walks the subtree depth first. An inactive object is skipped together with all its children,
	/// because the loop continues before the recursive call.
	/// </summary>
	static void Widgets(Transform argParent, StringBuilder argOut, List<string> argButtons) {
		foreach (Transform t in argParent) {
			if (!t.gameObject.activeSelf) continue;
			GameObject go = t.gameObject;
			UILabel label = go.GetComponent<UILabel>();
			UISprite sprite = go.GetComponent<UISprite>();
			// An alpha note appears only below 1. When both components are present, the label's
			// alpha is used.
			string alpha = label != null && label.alpha < 1 ? " (alpha " + label.alpha.ToString("0.##") + ")"
				: sprite != null && sprite.alpha < 1 ? " (alpha " + sprite.alpha.ToString("0.##") + ")" : "";
			// An object with a UIButtonMessage goes only into the button list. Otherwise a label
			// is printed in preference to a sprite. The slider, popup and checkbox lines below are
			// added whatever was printed here.
			if (go.GetComponent<UIButtonMessage>() != null) argButtons.Add(go.name);
			else if (label != null) argOut.AppendFormat("  {0}: \"{1}\"{2}\n", go.name, Text(label.text), alpha);
			else if (sprite != null) argOut.AppendFormat("  {0}: sprite {1}{2}\n", go.name, sprite.spriteName, alpha);
			if (go.GetComponent<UISlider>() != null) argOut.AppendFormat("  {0}: {1:0.00}\n", go.name, go.GetComponent<UISlider>().sliderValue);
			if (go.GetComponent<UIPopupList>() != null) argOut.AppendFormat("  {0}: {1}\n", go.name, go.GetComponent<UIPopupList>().selection);
			if (go.GetComponent<UICheckbox>() != null) argOut.AppendFormat("  {0}: {1}\n", go.name, go.GetComponent<UICheckbox>().isChecked ? "on" : "off");
			Widgets(t, argOut, argButtons);
		}
	}
}
