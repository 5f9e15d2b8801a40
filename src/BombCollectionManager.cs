/*
 * Spawns randomly chosen token prefabs at random free spots on a board while the game is active or
 * alwaysOn is set, keeping at most maxNumOfTokens alive. Update counts spawnDelay down and calls
 * SpawnToken. Game state and board size arrive through Messenger listeners registered in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombCollectionManager : MonoBehaviour {

    GameObject tokenPrefab;
    public GameObject[] tokenPrefabs;
    public float tokenLifespan = 1.0f;
    public bool tokenTimedDeath = false;
    public float tokenStatMultiplier = 1.0f;
    public float tokenScaleMultiplier = 1.0f;

    public float spawnDelay = 0.0f;
    public float defaultSpawnDelay = 2.0f;

    public bool alwaysOn = false;
    public int maxNumOfTokens = 2;
    public int defaultMaxNumOfToken = 2;
    public bool continuousSpawn = true;

    public GameManager.GameStateRecord localGameState;
	
	/// <summary>
	/// These are the live tokens, and their count caps spawning. Entries are removed by KillChild.
	/// </summary>
	List<GameObject> tokenCollection = new List<GameObject>();
    /// <summary>
    /// The board is centred on the origin, so 23 by 33 gives x in [-11.5, 11.5] and y in [-16.5,
    /// 16.5].
    /// </summary>
    Vector2 boardDim = 
		new Vector2( 23.0f, 33.0f);
	/// <summary>
	/// Counts every token ever spawned and names them. ResetObject does not reset it.
	/// </summary>
	int nameIndex = 0;

    GameObject SelectToken() {
        int tokenIndex = Random.Range(0, tokenPrefabs.Length);
        return tokenPrefabs[tokenIndex];
    }

    bool SpawnToken() { 
		// returns true if it spawns the token       
        bool tokenSpawned = false;
        // Without continuous spawning, spawns stop for good once nameIndex reaches maxNumOfTokens,
        // even after tokens die.
        if (!continuousSpawn) {
            if (nameIndex >= maxNumOfTokens) {
                return tokenSpawned;
            }
        }

        tokenPrefab = SelectToken();

        Vector3 spawnPoint = 
			new Vector3(
				Random.Range(-boardDim.x / 2.0f, boardDim.x / 2.0f),
				Random.Range(-boardDim.y / 2.0f, boardDim.y / 2.0f),
				0);

        float tokenDimension = tokenPrefab.transform.localScale.x;
        // The overlap radius is the prefab's x scale before tokenScaleMultiplier. Any hit cancels
        // this attempt, and Update retries next frame because spawnDelay stays at or below zero.
        Collider[] hitColliders = Physics.OverlapSphere(spawnPoint, tokenDimension);
        if (hitColliders.Length > 0) {
            tokenSpawned = false;
        } else {
            GameObject newToken =
                (GameObject)Instantiate(
                    tokenPrefab,
                    spawnPoint,
                    Quaternion.identity);
            newToken.name = "Item " + nameIndex;
			nameIndex++;

            newToken.transform.localScale *= tokenScaleMultiplier;
            newToken.transform.parent = gameObject.transform;

            TokenBehavior newTokenBehavior = newToken.GetComponent<TokenBehavior>();
            if (newTokenBehavior != null) {
                // The score is truncated after scaling: 15 with a multiplier of 1.5 gives 22.
                newTokenBehavior.score = (int)(newTokenBehavior.score * tokenStatMultiplier);
                newTokenBehavior.health *= tokenStatMultiplier;
                newTokenBehavior.timedDeath = tokenTimedDeath;
                newTokenBehavior.lifespan = tokenLifespan;
            }

            tokenCollection.Add(newToken);
            tokenSpawned = true;
        }
        return tokenSpawned;
    }

    void OnGameStateChange(GameManager.GameStateRecord argState) {
        // A record with the same gameState is ignored and does not replace localGameState.
        if (localGameState.gameState != argState.gameState) {
            localGameState = argState;

            switch (localGameState.gameState) {
                case GameManager.GameStates.GameActive:
                    spawnDelay = 0;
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
        maxNumOfTokens = defaultMaxNumOfToken;
        spawnDelay = defaultSpawnDelay;

        // A snapshot is iterated so tokenCollection can change during the loop.
        GameObject[] tokenA = tokenCollection.ToArray();
		foreach(GameObject token in tokenA){
			token.SendMessage("HandleDeath", true);
		}

		Messenger.Broadcast("RequestBoardDim");
    }

    void OnRequestBoardDim(Vector2 argDim) {
        boardDim = argDim;
    }

    void KillChild(GameObject argName) {
        tokenCollection.Remove(argName);
        Destroy(argName);
    }
	
	void Awake(){
		Messenger.AddListener<Vector2>("BoardDim", OnRequestBoardDim);
		Messenger.AddListener<GameManager.GameStateRecord>("GameStateChange", OnGameStateChange);
    }

    void Initialize() {
		Messenger.Broadcast("RequestGameState");
		
        ResetObject();
    }

    void Start() {
        Initialize();
    }

    void Update() {
        if (localGameState.gameState == GameManager.GameStates.GameActive ||
            alwaysOn)
        {
            // The delay counts down only below the cap, then restarts at defaultSpawnDelay after a
            // successful spawn.
            if (tokenCollection.Count < maxNumOfTokens) {
                spawnDelay -= Time.deltaTime;
                if (spawnDelay <= 0) {
                    if (SpawnToken()) {
                        spawnDelay = defaultSpawnDelay;
                    }
                }
            }
        }
    }
}
