/*
 * Shows the run's distance-plus-coin score and counts it up when the results panel becomes active.
 * Score and Distance messages keep origCoins, scoreMult and origDist current. OnActive, sent by
 * the panel when its slide finishes, starts a tween on a hidden child's scale. Update reads that
 * scale as two counters until ResetOrigCoins writes the final values.
 */
using UnityEngine;
using System;

public class UITweenGameScore : MonoBehaviour {

	public UILabel distanceLabel;
	public UILabel coinLabel;
	public UILabel playerLevelLabel;
	public UILabel playerDistForNextLevelLabel;
	private GameObject distScale;
	private TweenScale distTween;
	
	private float origDist = 0;
	private int origCoins = 0;
	private int scoreMult = 0;
	
	public bool animatingScore;
	
	private GameManager.PlayerStatsRecord psr;
	
	void Awake() {
		Messenger.AddListener("Score", (Callback<int, int>)OnScoreChange);
		Messenger.AddListener("Distance", (Callback<float>)OnDistanceChange);
		Messenger.AddListener("PlayerStats", (Callback<GameManager.PlayerStatsRecord>)OnPlayerStats);
	}
	
	// Use this for initialization
	void Start () {
		// The empty child's localScale only carries numbers: x animates the total score and y the
		// coin count.
		distScale = new GameObject("Score Scaler");
		distScale.transform.parent = gameObject.transform;
		distTween = distScale.AddComponent<TweenScale>();
	}
	
	void OnPlayerStats(GameManager.PlayerStatsRecord argPsr) {
		psr = argPsr;
		playerLevelLabel.text = "Level:\n" + psr.playerLevel;
		playerDistForNextLevelLabel.text = "Level Up:\n" + Convert.ToInt32(psr.distForNextLevel).ToString("N0") + "m";
	}
	
	void OnScoreChange(int argScore, int argScoreMult) {
		scoreMult = argScoreMult;
		origCoins = argScore;
	}
	
	void OnDistanceChange(float argDist) {
		origDist = argDist;
		// Example: distance 1200 with 30 coins at multiplier 10 shows 1500 as 0001500.
		float tempDist = (origDist + (origCoins*scoreMult));
		
		distanceLabel.text = Convert.ToInt32(tempDist).ToString("D7");
	}
	
	// Update is called once per frame
	void Update () {
		if(distTween.enabled) {
			// Convert.ToInt32 rounds each tweened float to the nearest integer.
			int tempDist = Convert.ToInt32(distScale.transform.localScale.x);
			int tempCoin = Convert.ToInt32(distScale.transform.localScale.y);
			
			distanceLabel.text = tempDist.ToString("D7");
			coinLabel.text = tempCoin.ToString("D4");
		}
	}
	
	void OnActive() {
		Debug.Log("OnActive Called - " + animatingScore + " - " + Time.time);
		float tempDist = (origDist + (origCoins*scoreMult));
		int tempCoin = 0;
		
		distanceLabel.text = Convert.ToInt32(tempDist).ToString("D7");
		coinLabel.text = tempCoin.ToString("D4");
		TweenScore();	
	}
	
	void TweenScore() {
		// Keeps OnActive from restarting a count that is still running; ResetOrigCoins clears the
		// flag.
		if(!animatingScore) {
			animatingScore = true;
			distTween.Reset();
			distTween.from = new Vector3(origDist, 0, 0);
			distTween.to = new Vector3(origDist + (scoreMult*origCoins), origCoins, 0);
			// Ignoring time scale lets the count run even when game time is stopped.
			distTween.ignoreTimeScale = true;
			distTween.duration = 1.5f;
			distTween.delay = 1.0f;
			distTween.callWhenFinished = "ResetOrigCoins";
			distTween.eventReceiver = gameObject;
			distTween.Play(true);
			
			// Sets the starting values right away, because Update reads this scale whenever the
			// tween is enabled.
			distScale.transform.localScale = new Vector3(origDist, 0, 0);
		}
	}
	
	void ResetOrigCoins() {
		float tempDist = (origDist + (origCoins*scoreMult));
		
		distanceLabel.text = Convert.ToInt32(tempDist).ToString("D7");
		coinLabel.text = origCoins.ToString("D4");
		animatingScore = false;
		
		Debug.Log("Animation Complete - " + animatingScore + " - " + Time.time);
	}
}
