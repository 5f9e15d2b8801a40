/*
 * Drives the global game state from input and UI messages. OnEnable sets the starting state to the
 * main menu in its Loading sub-state, Start clones each configured prefab, and Update maps the
 * Escape key to an action chosen by the current state. The Request methods forward to static
 * GameManager calls and are reached by name through messages, so renaming one silently cuts off
 * its sender. All shared state lives in GameManager.GameState, which is read here and changed only
 * through GameManager calls.
 */
using UnityEngine;

public class GameManagerBehavior : MonoBehaviour {
	public GameObject[] gamePrefabs;	
	public bool initialized = false;
	
	//=================== Custom Functions ======================
	void OnEnable () {
		// The record is a value type declared without new, so both fields must be assigned before
		// it is handed to GameManager.
		GameManager.GameStateRecord gameState;
		gameState.gameState = GameManager.GameStates.MainMenu;
		gameState.menuState = GameManager.MenuStates.Loading;
		GameManager.GameState = gameState;	
	}
	//================= Unity Functions ======================
	//Use this for initialization
	void Start () {
		Debug.Log("In The Main Scene... " + Time.time);
		foreach (GameObject prefab in gamePrefabs) {
			GameObject clone = Instantiate(prefab) as GameObject;
			// Renaming drops the "(Clone)" suffix Unity adds, so later lookups by prefab name
			// still match.
			clone.name = prefab.name;
		}		
	}
	
	void OnApplicationPause(bool argPause) {
		// Only a pause from active play toggles the state; a game that is already paused is left
		// paused rather than toggled back to running.
		if (argPause) {
			if (GameManager.GameState.gameState == GameManager.GameStates.GameActive) {
				RequestPauseToggle();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			Debug.Log("Escape Pressed: GameState=" + GameManager.GameState.gameState);
			switch (GameManager.GameState.gameState) {
			case GameManager.GameStates.GameActive:
				RequestPauseToggle();
				break;
			case GameManager.GameStates.GameOver:
				RequestMainMenu();
				break;
			case GameManager.GameStates.GamePaused:
				//Quit game
				RequestGameQuit();
				break;
			case GameManager.GameStates.Loading:
				//Shut down
				Application.Quit();
				break;
			case GameManager.GameStates.MainMenu:
				// Escape from the main menu's Loading sub-state saves stats and quits the
				// application; from any other menu screen it returns to the main menu.
				if (GameManager.GameState.menuState == GameManager.MenuStates.Loading) {
					GameManager.PublicSaveStats();
					Application.Quit();
				}
				else {
					RequestMainMenu();
				}
				break;	
			}
		}		
	}
	
	//When these messages come though... we need to hammer the game state...
	void RequestNormalGame() {
		// A normal game goes through RequestGameActive, while the hard and current-mode starts
		// call StartGame directly.
		RequestGameActive(GameManager.GameMode.Normal);
	}
	void RequestHardGame() {
		GameManager.StartGame(GameManager.GameMode.Hard);
	}
	void RequestCurrentGame() {
		GameManager.StartGame(GameManager.CurrentGameMode);
	}
	
	void RequestGameActive(GameManager.GameMode argGameMode) {
		GameManager.StartGame(argGameMode);
	}
	
	void RequestMainMenu() {
		GameManager.ReturnToMainMenu();
	}	
	
	void RequestLeaderboard() {
		GameManager.RequestLeaderboard();
	}
	
	void RequestEquipment(GameObject argObj) {
		// The clicked object carries the target menu state in its GameStateValue component.
		GameStateValue gsValue = argObj.GetComponent<GameStateValue>();
		if (gsValue != null) {
			GameManager.RequestMenuState(gsValue.menuState);	
		}
		else {
			Debug.Log("No GameStateValue found on object: " + argObj.name);
		}
	}
	
	void RequestHelp() {
		GameManager.RequestMenuState(GameManager.MenuStates.GameHelp);
	}
	
	void RequestPlayerStats() {
		GameManager.RequestMenuState(GameManager.MenuStates.PlayerStats);
	}
	
	void ResetGameStats() {
		// Stats are reset before returning to the main menu.
		GameManager.ResetGameStats();	
		RequestMainMenu();
	}
		
	void RequestPauseToggle() {
		GameManager.TogglePause();
	}
	
	void RequestPlayStoreMenu() {
		GameManager.RequestMenuState(GameManager.MenuStates.PlayStore);		
	}
	
	void RequestCredits() {	
		GameManager.RequestMenuState(GameManager.MenuStates.Credits);		
	}
	
	void ContactSupport() {
		// Subject and body are percent-escaped before being joined into the mailto link, so spaces
		// and newlines survive.
		string subject = "Bouncing Bombs Support (" + GameManager.VersionInfo + ")";
		string body = "Service Tag: " + GameManager.UniqueID + "\n";
		body += "Build Version: " + GameManager.VersionInfo + "\n";
		body += "Phone Model: " + SystemInfo.deviceModel + "\n";
		body += "O/S: " + SystemInfo.operatingSystem + "\n";
		body += "Screen: " + Screen.width + " x " + Screen.height + "\n";
		body += "\n" + "Feedback: ";
			
		Application.OpenURL("mailto:support@bouncingbombs.example?subject=" + System.Uri.EscapeDataString(subject) +
			"&body=" + System.Uri.EscapeDataString(body));
	}
	
	void RequestGameQuit() {
		// The lowest float value is broadcast as a health change after unpausing, so the broadcast
		// arrives with the game no longer paused.
		float healthTrigger = float.MinValue;
		
		if (GameManager.GameState.gameState == GameManager.GameStates.GamePaused) {
			RequestPauseToggle();	
		}
		Messenger.Broadcast <float> ("HealthChange", healthTrigger);
	}
	
	void ToggleDebug() {
		GameManager.ToggleDebug();	
	}
	
	void PurchaseCompleted() {
		Messenger.Broadcast <bool> ("DonationPurchased", true);	
	}
}
