/*
 * Waits 3.5 seconds after the splash scene starts, then loads the scene named Loading.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour {

	IEnumerator LoadNextScene() {
		yield return new WaitForSeconds(3.5f);
		
		Application.LoadLevel("Loading");
	}
		
	// Use this for initialization
	void Start () {
		Debug.Log ("In The Splash Scene... " + Time.time); 
		StartCoroutine(LoadNextScene());
	}
	
}
