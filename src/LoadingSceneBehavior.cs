/*
 * Waits 2.5 seconds after the loading scene starts, then loads the scene named Main through a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class LoadingSceneBehavior : MonoBehaviour {

	//================= Custom Functions ======================
	
	IEnumerator LoadTheGame() {
	    yield return new WaitForSeconds(2.5f);  
	    Application.LoadLevel("Main");		
	}

	//================= Unity Functions ======================
	
	// Use this for initialization
	void Start () {
		Debug.Log("In The Loading Scene... " + Time.time);
		StartCoroutine(LoadTheGame());
	}	
}
