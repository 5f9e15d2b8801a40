using UnityEngine;
using System;

public class GarbageCollection : MonoBehaviour {
	void Awake() {	
		// The listener is added in Awake, so it is registered before any Start runs.
		Messenger.AddListener<GameManager.GameStateRecord>("GameStateChange", OnGameStateChange);
	}

	void ManuallyCollectGarbage() {
		System.GC.Collect();
	}

	void OnGameStateChange(GameManager.GameStateRecord argState) {
		// Only GameOver triggers collection; Invoke finds the method by its name string, so
		// renaming it silently stops the collection.
		if (argState.gameState == GameManager.GameStates.GameOver)
			this.Invoke("ManuallyCollectGarbage", 0.5f);
	}

	// Use this for initialization
	void Start () {
	
	}
	

	// Update is called once per frame
	void Update () {
	
	}
}
