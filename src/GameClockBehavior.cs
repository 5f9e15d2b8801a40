/*
 * Counts down a quarter-second tick while the game state is active and broadcasts a "TimeChange"
 * of minus that tick each time it runs out. Game state arrives through GameStateChange messages,
 * and GameOver restores the full tick.
 */
using UnityEngine;

public class GameClockBehavior : MonoBehaviour {

	private GameManager.GameStateRecord localGameState;
	private float defaultTick = 0.25f;
	private float tick = 0.25f;

	void Awake () {
		/* LISTENERS */
		Messenger.AddListener<GameManager.GameStateRecord> ("GameStateChange", OnGameStateChange);
	}

	private void OnGameStateChange(GameManager.GameStateRecord argState) {
		localGameState = argState;
		switch (localGameState.gameState){
		case GameManager.GameStates.GameActive:
			break;
		case GameManager.GameStates.GameOver:
			ResetObject();
			break;
		case GameManager.GameStates.GamePaused:
			break;
		case GameManager.GameStates.Loading:
			break;
		}
	}

	private void ResetObject(){
		tick = defaultTick;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if (localGameState.gameState == GameManager.GameStates.GameActive){
			tick -= Time.deltaTime;
			// Leftover overshoot is dropped: from 0.1 with a 0.3 frame, tick reaches -0.2 and
			// resets to 0.25, giving one broadcast, not two.
			if (tick <= 0){
				Messenger.Broadcast ("TimeChange",-defaultTick);
				tick = defaultTick;
			}
		}
	}
}
