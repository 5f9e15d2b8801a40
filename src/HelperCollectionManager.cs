using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns every spawned helper and coin as children and destroys them all at game over.
/// </summary>
public class HelperCollectionManager : MonoBehaviour {
	public GameObject[] tokenPrefabs;
	public GameObject coinPrefab;
	public Vector2 deathDelay = new Vector2 (5f, 7f);
	public float helperScaleMultiplier = 1f;
	
	// List of GameObjects
	List <GameObject> tokenCollection = new List<GameObject>();
	public GameManager.GameStateRecord localGameState;
	
	//Track Name index, for track id reasons
	private int nameIndex = 0;
	
	void SpawnCoin (Vector3 argPos) {
		//Spawn a single Token... the Coin so the count is 1...
		float coinScaleMul = 1f;
		// Coins score 8 times their prefab score; health is scaled by 1, so unchanged.
		int coinScoreMul = 8;
		
		GameObject myCoin = Instantiate(coinPrefab, argPos, Quaternion.identity) as GameObject;
		TokenBehavior tokenBehavior = myCoin.GetComponent<TokenBehavior>();
		if (tokenBehavior != null) {
			tokenBehavior.timedDeath = true;
			// Coins last 10 seconds and render at 70% of prefab scale.
			tokenBehavior.lifespan = 10f;
			tokenBehavior.health *= coinScaleMul;
			tokenBehavior.score *= coinScoreMul;		// Coins should be worth more....			
		}
		
		myCoin.transform.localScale *= 0.7f;
		
		myCoin.transform.parent = gameObject.transform;
		tokenCollection.Add(myCoin);
	}
	
	void SpawnHelpers(GameObject argObj, Vector3 argPos, int argNumOfHelpers) {
		Debug.Log("Bomb Collection SpawnHelpers - Pos: " + argPos + " #: " + argNumOfHelpers + " - " + Time.time);
		
		for(int i=0; i < argNumOfHelpers; i++) {
			GameObject helper = Instantiate(argObj, argPos, Quaternion.identity) as GameObject;
			// nameIndex is never reset, so names stay unique for the whole session.
			helper.name = "Item " + helper.tag + " - " + nameIndex;
			nameIndex++;
			helper.transform.localScale *= helperScaleMultiplier;
			
			helper.transform.parent = gameObject.transform;
			HelperBehavior hb = helper.GetComponent<HelperBehavior>();
			if (hb != null) {
				hb.timedDeath = true;
				// Each helper dies after a random 5 to 7 seconds by default, overwriting the
				// helper's own 5 second value.
				hb.deathDelay = Random.Range(deathDelay.x, deathDelay.y);
			}
			tokenCollection.Add(helper);
		}
	}
	
	GameObject SelectToken() {
		//Temporary random selection of which token to spawn... should be cool once we split them apart....
		int element = Random.Range(0, tokenPrefabs.Length);
		return tokenPrefabs[element];
	}
	
	void OnGameStateChange (GameManager.GameStateRecord argState) {
		// Reacts only to real state changes, so repeated broadcasts of the same state do not clear
		// tokens twice.
		if (localGameState.gameState != argState.gameState) {
			localGameState = argState;
			switch (localGameState.gameState) {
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
	}
	
	void ResetObject() {
		//Get rid of the dead tokens...
		
		foreach(GameObject token in tokenCollection) {
			// Entries may already be destroyed elsewhere, which Unity reports as null.
			if (token != null) {
				Destroy (token);
			}
		}
		tokenCollection.Clear();
		
		Messenger.Broadcast("RequestBoardDim");	
	}
	
	void KillChild(GameObject argName) {
		//Got a warning that a GameObject is dying. Remove it from the list
		tokenCollection.Remove(argName);
		Destroy(argName);
	}
	
	void Awake() {
		Messenger.AddListener <GameManager.GameStateRecord> ("GameStateChange", OnGameStateChange);
		Messenger.AddListener <Vector3> ("SpawnHelpers", OnSpawnHelpers);
	}
	
	// Use this for initialization
	void Initialize () {
		//Request gameState
		Messenger.Broadcast("RequestGameState");	
		ResetObject();
	}
	
	void OnSpawnHelpers(Vector3 argPos) {
		GameObject selectedToken = SelectToken();
		// Only coin and bomb tags spawn anything; any other selected prefab spawns zero helpers.
		int spawnCount = 0;
		if (selectedToken.tag == "PlayerHelper - Coins") {
			spawnCount = 1;
		}
		else if (selectedToken.tag == "PlayerHelper - Bombs") {
			spawnCount = 2;
		}
		
		SpawnHelpers(selectedToken, argPos, spawnCount);
	}
	
	// Use this for initialization
	void Start () {
		Initialize();	
	}
	
	// Update is called once per frame
	void Update () {	
	}
}
