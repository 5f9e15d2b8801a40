/*
 * Labels the game mode from GameMode messages, such as "Normal Mode", and adds a note that
 * powerups are disabled for Hard; a message that arrives before Start finds the label is ignored.
 */
using UnityEngine;

public class UpdateGameModeLabel : MonoBehaviour {

	private UILabel modeLabel;
	
	void Awake() {
		Messenger.AddListener("GameMode", (Callback<GameManager.GameMode>)OnGameMode);
	}
	
	void Start() {
		modeLabel = gameObject.GetComponent<UILabel>();
	}
	
	void OnGameMode(GameManager.GameMode argMode) {
		if(modeLabel != null) {
			string tempString = argMode.ToString() + " Mode\n";
			switch(argMode) {
			case GameManager.GameMode.Hard:
				tempString += "(Powerups Disabled)";
				break;
			}
			modeLabel.text = tempString;
		}
	}
}
