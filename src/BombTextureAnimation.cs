/*
 * Animates a bomb by moving its material's texture offset across frames laid side by side in one
 * texture. The Set methods fill the shared offsets list with a frame sequence, and AnimateBomb
 * plays that list on a coroutine. Outside active play, Update starts a blink on a random timer.
 * During play, a collision starts the damage sequence unless a sequence is still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BombTextureAnimation : MonoBehaviour {
	public float frameOffset;
	private bool animationActive;
	private float currentAnimationDelay = 2.5f;
	private float defaultAnimationDelay = 2f;
	public int numberOfTotalFrames = 1;
	public List<Vector2> offsets;
	
	// Use this for initialization
	void Start () {
		animationActive = false;
		// With 4 total frames, frameOffset is 0.25, so frame 3 begins at u = 0.75.
		frameOffset = 1f / numberOfTotalFrames;
		gameObject.renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0,0));
	}
	
	void SetBlink(){
		offsets.Clear();
		offsets.Add(new Vector2(frameOffset * 2f, 0));
		offsets.Add(new Vector2(frameOffset * 0f, 0));
	}
	
	void SetHit(){
		offsets.Clear();
		offsets.Add(new Vector2(frameOffset * 1, 0));
		offsets.Add(new Vector2(frameOffset * 0f, 0));
	}
	
	void SetDamage(){
		offsets.Clear();
		offsets.Add(new Vector2(frameOffset * 3, 0));
		offsets.Add(new Vector2(frameOffset * 1, 0));
		offsets.Add(new Vector2(frameOffset * 0f, 0));
	}
	
	void SetNone(){
		offsets.Add(new Vector2(frameOffset * 0, 0));
	}
	
	/* Presents a complete sequence of animation frames
	 * See list of vectors
	 */
	IEnumerator AnimateBomb(List<Vector2> argFrames, float argDelay){
		animationActive = true;
		// Copying to an array lets the coroutine keep iterating even if a Set method clears and
		// refills offsets while it runs.
		Vector2[] localFrames = argFrames.ToArray();
		foreach(Vector2 frame in localFrames){
			gameObject.renderer.sharedMaterial.SetTextureOffset("_MainTex", frame);
			//Introduce a delay to slow down the animation sequence
			yield return new WaitForSeconds(argDelay);
		}
		animationActive = false;
	}
	
	// Update is called once per frame
	void Update () { 
		if (GameManager.GameState.gameState != GameManager.GameStates.GameActive) {
			currentAnimationDelay -= Time.deltaTime;
			if(currentAnimationDelay <= 0f){
				currentAnimationDelay = Random.Range(1f, defaultAnimationDelay);
				SetBlink();
				StartCoroutine(AnimateBomb(offsets, 0.2f));
			}
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if (GameManager.GameState.gameState == GameManager.GameStates.GameActive) {
			// animationActive stays true until the last frame's delay ends, so hits during the
			// 0.75 s damage sequence (three frames at 0.25 s) start nothing new.
			if(!animationActive){
				SetDamage();
				StartCoroutine(AnimateBomb(offsets, 0.25f));
			}
		}
	}
}
