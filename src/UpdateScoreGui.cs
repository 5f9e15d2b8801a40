/*
 * Shows the latest score with formatString, ignoring the multiplier. The default "D4" pads 42 to
 * "0042". The label is set in Start.
 */
using UnityEngine;

public class UpdateScoreGui : MonoBehaviour
{
	private int score;
	private UILabel scoreLabel;
 	public string formatString = "D4";
	
	private void Start()
	{
		scoreLabel = gameObject.GetComponent<UILabel>();
	}
	
	void Update () 
	{
	}

	private void Awake()
	{
		Messenger.AddListener<int, int>("Score", OnChange);	
	}
	
	private void OnChange(int argChange, int argScoreMult)
	{
		score = argChange;
		scoreLabel.text = score.ToString(formatString);
	}
}
