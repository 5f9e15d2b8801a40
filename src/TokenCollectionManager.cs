/*
 * Spawns tokens at random board points, keeps them in tokenCollection as children of this object,
 * and drops each one when it sends KillChild upward. While the game is active and fewer than
 * maxNumOfTokens exist, Update counts spawnDelay down. A spawn blocked by overlapping colliders
 * leaves the delay expired, so the next frame tries again at a new point. GameOver, Start and each
 * level load clear all tokens and restore the default limits.
 */
using UnityEngine;
using System.Collections.Generic;

public class TokenCollectionManager : MonoBehaviour {

	public GameObject[] tokenPrefabs;
	private GameObject tokenPrefab;
	//
	private int nameIndex = 0;
	//
	public float tokenLifespan = 1.0f;
	public bool tokenTimedDeath;
	public float spawnDelay = 0.5f;
	public float tokenStatMultiplier = 1.0f;
	public float tokenScaleMultiplier = 1.0f;
	public float defaultSpawnDelay = 2.0f;
	public int maxNumOfTokens = 2;
	public int defaultMaxNumOfToken = 2;
	public bool continuousSpawn = true;
	public bool alwaysOn = false;
	public GameManager.GameStateRecord localGameState;
	private List<GameObject> tokenCollection = new List<GameObject>();
	private Vector2 boardDim = new Vector2(23, 33);
	public bool localAudioStatus = true;
	
	/// <summary>
	/// Scans the list for the nearest live token and returns false when the list is empty or holds
	/// only destroyed entries; the forced kill then removes the token from the list through
	/// KillChild.
	/// </summary>
	public bool DestroyTokenNearPosition(Vector3 argPosition) {
		if(tokenCollection.Count == 0){
			return false;
		}
		
		float closest = float.MaxValue;
		GameObject targetToken = null;
		foreach(GameObject tok in tokenCollection) {
			if(tok != null){
				float d = Vector3.Distance(argPosition, tok.transform.position);
				
				if(d < closest) {
					closest = d;
					targetToken = tok;
				}
			}
		}
		if(targetToken == null){
			return false;
		}
		targetToken.SendMessage("KillYourself", true);
		
		return true;
	}
	
	public bool DestroyAllTokens() {
		// Iterates a copy because each forced kill calls back into KillChild, which removes from
		// tokenCollection while the loop is still running.
		GameObject[] tokenArray = tokenCollection.ToArray();
		foreach(GameObject tok in tokenArray) {
			if(tok != null){
				tok.SendMessage("KillYourself", true);
			}
		}
		
		return true;
	}

	private GameObject SelectToken(){
		// Integer Random.Range excludes the upper bound, so each prefab index is equally likely.
		int selectIndex = Random.Range(0, tokenPrefabs.Length);		
		
		return tokenPrefabs[selectIndex];
	}
	
	private bool SpawnToken() {
		bool didSpawn = false;
		
		if(!continuousSpawn) {
			// ResetObject does not reset nameIndex, so without continuous spawning maxNumOfTokens
			// caps the total number spawned rather than the number alive.
			if(nameIndex >= maxNumOfTokens) {
				return didSpawn;
			}
		}
		
		tokenPrefab = SelectToken();
		
		// On the default 23 by 33 board, x falls in -11.5..11.5 and y in -16.5..16.5, at z 0.
		Vector3 spawnPos = new Vector3(Random.Range(-boardDim.x/2, boardDim.x/2),
			Random.Range(-boardDim.y/2, boardDim.y/2), 0);
		
		// The radius is the prefab's unmultiplied x scale, and any collider inside it cancels this
		// attempt.
		float collisionSphereSize = tokenPrefab.transform.localScale.x;
		Collider[] hitColliders = Physics.OverlapSphere(spawnPos, collisionSphereSize);
		if(hitColliders.Length > 0) {
			didSpawn = false;
		}else{		
		
			GameObject tempObject = (GameObject)GameObject.Instantiate(tokenPrefab, spawnPos, Quaternion.identity);
			tempObject.name = tempObject.name + " " + nameIndex;
			nameIndex++;
			tempObject.transform.localScale *= tokenScaleMultiplier;
			
			tempObject.transform.parent = gameObject.transform;
			
			TokenBehavior tempToken = tempObject.GetComponent<TokenBehavior>();
			if(tempToken != null) {
				// The cast truncates: score 7 with multiplier 1.5 gives 10.
				tempToken.score = (int)(tempToken.score * tokenStatMultiplier);
				tempToken.health = (tempToken.health * tokenStatMultiplier);
				
				// Overrides the prefab's settings, though TokenBehavior's Start replaces lifespan
				// again when randomLifespan is set.
				tempToken.timedDeath = tokenTimedDeath;
				tempToken.lifespan = tokenLifespan;
			}
			
			tokenCollection.Add(tempObject);
			
			didSpawn = true;
		}
		
		return didSpawn;
	}
	
	private void OnGameStateChange(GameManager.GameStateRecord argState) {
		// Acts only on a real change of state, so a repeated GameOver record does not reset twice.
		if(localGameState.gameState != argState.gameState) {
			localGameState = argState;
			switch(localGameState.gameState) {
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
	
	private void ResetObject() {
		foreach(GameObject tok in tokenCollection) {
			if(tok != null) {
				Destroy(tok);
			}
		}
		tokenCollection.Clear();
		
		maxNumOfTokens = defaultMaxNumOfToken;
		// A BoardDim reply lands in OnRequestBoardDim and sets the spawn area.
		Messenger.Broadcast("RequestBoardDim");
		
		spawnDelay = defaultSpawnDelay;
	}
	
	void OnRequestBoardDim(Vector2 argDim) {
		boardDim = argDim;
	}
	
	void KillChild(GameObject argName) {
		tokenCollection.Remove(argName);
		GameObject.Destroy(argName);
	}
	
	void OnLevelWasLoaded(int level) {
		ReInitialize();
	}
	
	void ReInitialize() {
		Initialize();
	}
	
	void Awake() {
		Messenger.AddListener("BoardDim", (Callback<Vector2>)OnRequestBoardDim);
		Messenger.AddListener("GameStateChange", (Callback<GameManager.GameStateRecord>)OnGameStateChange);
	}
	
	
	void Initialize() {
		Messenger.Broadcast("RequestGameState");
		ResetObject();
	}
	
	void Start () {
		Initialize();
	}
	
	void Update () {
		if(localGameState.gameState == GameManager.GameStates.GameActive || alwaysOn){
			if(tokenCollection.Count < maxNumOfTokens) {
				spawnDelay -= Time.deltaTime;
				if(spawnDelay <= 0 && SpawnToken()) {
					spawnDelay = defaultSpawnDelay;
				}
			}
		}
	}
}
