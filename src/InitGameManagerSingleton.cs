using UnityEngine;

public class InitGameManagerSingleton : MonoBehaviour {
	
	 void Awake() {
		//Create the singleton....
		Debug.Log("Create the Singleton: " + GameManager.GameState.gameState + " - " + Time.time);		
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
