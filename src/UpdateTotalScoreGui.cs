/*
 * Shows coins on hand from each ScoreInfoRecord, with group separators. Records are requested at
 * Start, after the listener is added in Awake.
 */
using UnityEngine;

public class UpdateTotalScoreGui : MonoBehaviour
{
	private int score;
	private UILabel scoreLabel;
	
	private void Awake()
	{
		Messenger.AddListener<GameManager.ScoreInfoRecord>("ScoreInfoRecord", OnScoreInfoRecord);
		scoreLabel = gameObject.GetComponent<UILabel>();
	}
	
	private void Start()
	{
		Messenger.Broadcast("RequestHighScores");
	}
	
	private void OnScoreInfoRecord(GameManager.ScoreInfoRecord argSir)
	{
		score = argSir.coinsOnHand;
		scoreLabel.text = score.ToString("N0");
	}
}
