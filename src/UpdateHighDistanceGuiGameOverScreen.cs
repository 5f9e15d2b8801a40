/*
 * Shows this label only when the mode just played has a new high score, found by comparing each
 * ScoreInfoRecord against the previous one.
 */
using UnityEngine;

public class UpdateHighDistanceGuiGameOverScreen : MonoBehaviour {

	public float distance;
	public float distanceHard;
	private UILabel distanceLabel;
	
	// Use this for initialization
	void Awake () {
		Messenger.AddListener("ScoreInfoRecord", (Callback<GameManager.ScoreInfoRecord>)OnScoreInfoRecord);
		distanceLabel = gameObject.GetComponent<UILabel>();
	}
	
	
	void Start() {
		Messenger.Broadcast("RequestHighScores");
	}
	
	void OnScoreInfoRecord(GameManager.ScoreInfoRecord argSir) {
		switch(argSir.gameMode){
		case GameManager.GameMode.Hard:
			if(argSir.highScoreHard > distanceHard) {
				distanceLabel.alpha = 1;
			}else{
				distanceLabel.alpha = 0;
			}
			break;
		case GameManager.GameMode.Normal:
			if(argSir.highScoreNormal > distance) {
				distanceLabel.alpha = 1;
			}else{
				distanceLabel.alpha = 0;
			}
			break;
		}
		
		// Stored after the comparison so the next record is judged against them; both start at 0,
		// so the first positive score shows the label.
		distance = argSir.highScoreNormal;
		distanceHard = argSir.highScoreHard;
	}
	
	void OnChange (float argDistance, float argDistanceHard, int argScore) {
		if(argDistance > distance) {
			distanceLabel.alpha = 1;
		}else{
			distanceLabel.alpha = 0;
		}
		distance = argDistance;
	}
	
	void Update () {
	
	}
}
