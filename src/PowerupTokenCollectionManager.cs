/*
 * Spawns bursts of four power-up tokens around a point and tracks them so they can be removed.
 * Each spawner method picks a prefab and bonuses and calls SpawnPowerup once per token, which
 * configures, names, shrinks and parents the token and adds it to the list. A GameOver state
 * change destroys every tracked token, and KillChild removes a single one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupTokenCollectionManager : MonoBehaviour 
{
	/// <summary>
	/// Counter appended to token names; it is post-incremented per token and not reset on GameOver,
	/// so names keep counting up across games.
	/// </summary>
	private int tokenNumber;
	
	public GameObject[] powerupTokenPrefabs;
	
	List<GameObject> powerupCollection = new List<GameObject>();
	
	void Awake ()
	{
		Messenger.AddListener<GameManager.GameStateRecord>("GameStateChange", OnGameStateChange);
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	void OnGameStateChange(GameManager.GameStateRecord argState)
	{
		if(argState.gameState == GameManager.GameStates.GameOver)
		{
			foreach (GameObject go in powerupCollection)
			{
				Destroy(go);
			}
			
			powerupCollection.Clear();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void SpawnScoreSpawner(Vector3 argPos)
	{
		float posOffset = 2.0f;
		float healthBonus = 1.0f;
		int scoreBonus = 4;
		
		// Tokens go posOffset units above, below, right and left: argPos (5,0,0) gives (5,2,0),
		// (5,-2,0), (7,0,0) and (3,0,0).
		SpawnPowerup(new Vector3(argPos.x, argPos.y + posOffset, argPos.z), powerupTokenPrefabs[0], healthBonus, scoreBonus, tokenNumber++);
		SpawnPowerup(new Vector3(argPos.x, argPos.y - posOffset, argPos.z), powerupTokenPrefabs[0], healthBonus, scoreBonus, tokenNumber++);
		SpawnPowerup(new Vector3(argPos.x + posOffset, argPos.y, argPos.z), powerupTokenPrefabs[0], healthBonus, scoreBonus, tokenNumber++);		
		SpawnPowerup(new Vector3(argPos.x - posOffset, argPos.y, argPos.z), powerupTokenPrefabs[0], healthBonus, scoreBonus, tokenNumber++);		
	}
	
	void SpawnLifeSpawner(Vector3 argPos)
	{
		float posOffset = 2.0f;
		// Life tokens get 1.5 times the prefab health but keep the prefab score, the reverse of
		// the score spawner's 1.0 and 4.
		float healthBonus = 1.5f;
		int scoreBonus = 1;
		
		SpawnPowerup(new Vector3(argPos.x, argPos.y + posOffset, argPos.z), powerupTokenPrefabs[1], healthBonus, scoreBonus, tokenNumber++);
		SpawnPowerup(new Vector3(argPos.x, argPos.y - posOffset, argPos.z), powerupTokenPrefabs[1], healthBonus, scoreBonus, tokenNumber++);
		SpawnPowerup(new Vector3(argPos.x + posOffset, argPos.y, argPos.z), powerupTokenPrefabs[1], healthBonus, scoreBonus, tokenNumber++);		
		SpawnPowerup(new Vector3(argPos.x - posOffset, argPos.y, argPos.z), powerupTokenPrefabs[1], healthBonus, scoreBonus, tokenNumber++);		
	}
	
	void SpawnPowerup(Vector3 argPos, GameObject argPrefab, float argHealthBonus, int argScoreBonus, int argName)
	{
		GameObject newTokenObj = (GameObject)Instantiate(argPrefab, argPos, Quaternion.identity);
		
		TokenBehavior behavior = newTokenObj.GetComponent<TokenBehavior>();
		
		// Without a TokenBehavior the token still spawns and is tracked, only without the
		// 10-second timed death and the bonuses.
		if(behavior != null)
		{
			behavior.timedDeath = true;
			behavior.lifespan = 10.0f;
			behavior.health *= argHealthBonus;
			behavior.score *= argScoreBonus;
		}
		
		//name the token for objective identification
		newTokenObj.name += " - " + argName.ToString();

		//set initial scale of the token
		newTokenObj.transform.localScale *= 0.7f;
							
		//set spawner as parent of the token.
		newTokenObj.transform.parent = gameObject.transform;
							
		powerupCollection.Add(newTokenObj);		
	}	

	void KillChild(GameObject argName)
	{
		powerupCollection.Remove(argName);
		Destroy(argName);
	}
}
