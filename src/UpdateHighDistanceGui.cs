/*
 * Shows the normal and hard high scores from PlayerStats messages and asks for them at Start; the
 * listener and label are already set up in Awake, so a reply that comes during Start has somewhere
 * to go.
 */
using UnityEngine;
using System;

public class UpdateHighDistanceGui : MonoBehaviour {

	private float distance;
	private float distanceHard;
	private UILabel distanceLabel;
	
	// Use this for initialization
	void Awake () {
		Messenger.AddListener("PlayerStats", (Callback<GameManager.PlayerStatsRecord>)OnPlayerStats);
		distanceLabel = gameObject.GetComponent<UILabel>();
	}
	
	void Start() {
		Messenger.Broadcast("RequestPlayerStats");
	}
	
	void OnPlayerStats(GameManager.PlayerStatsRecord argPsr) {
		distance = argPsr.highScore;
		distanceHard = argPsr.highScoreHard;
		// N0 adds group separators and drops decimals, so 12345 shows as 12,345 in an English
		// culture.
		distanceLabel.text = "Norm: " + Convert.ToInt32(distance).ToString("N0") + "\nHard:   " + Convert.ToInt32(distanceHard).ToString("N0");
	}
}
