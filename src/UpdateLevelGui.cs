/*
 * Shows the player's level on this label as "lvl: " plus a grouped number, and requests the
 * current stats at Start so the label fills straight away.
 */
using UnityEngine;

public class UpdateLevelGui : MonoBehaviour
{
	private UILabel levelLabel;
	
	private void Awake()
	{
		Messenger.AddListener<GameManager.PlayerStatsRecord>("PlayerStats", OnPlayerStats);
		
		levelLabel = gameObject.GetComponent<UILabel>();
	}
	
	private void Start()
	{
		Messenger.Broadcast("RequestPlayerStats");
	}
	
	private void OnPlayerStats(GameManager.PlayerStatsRecord argPsr)
	{
		levelLabel.text = "lvl: " + argPsr.playerLevel.ToString("N0");
	}
}
