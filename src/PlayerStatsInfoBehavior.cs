/*
 * Fills two labels from a player record received by message: a stats summary with derived per-game
 * averages, and a service ID line. Awake subscribes to the record message, and OnActive broadcasts
 * a request for the record so the labels can be refreshed when shown.
 */
using UnityEngine;

public class PlayerStatsInfoBehavior : MonoBehaviour 
{
	public UILabel playerStatsInfo;
	public UILabel uniqueIDInfo;
	
	void Awake()
	{
		Messenger.AddListener<GameManager.PlayerRecord>("PlayerRecord", OnPlayerRecord);
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	void OnPlayerRecord(GameManager.PlayerRecord argRecord)
	{
		// Each label is optional; an unassigned one is skipped without affecting the other.
		if(playerStatsInfo != null)
		{
			int totalGamesPlayed = argRecord.gamesPlayedHard + argRecord.gamesPlayedNormal;
			
			int coinsPerGame = 0;
			float distPerGame = 0;
			
			// With no games played both averages stay 0 instead of dividing by zero.
			if(totalGamesPlayed > 0)
			{
				// Integer division truncates, so 10 coins over 3 games shows 3.
				coinsPerGame = argRecord.totalCoins / totalGamesPlayed;
				distPerGame = argRecord.totalDistance / totalGamesPlayed;
			}
			
			// N0 adds group separators and no decimals, N2 keeps two decimals; the normal/hard
			// split is shown after the total.
			playerStatsInfo.text = "Player Level: " + argRecord.playerLevel.ToString("N0") + "      Distance Multiplier: x" + argRecord.playerDistMult.ToString("N0") + 
				"\nGames Played: " + totalGamesPlayed.ToString("N0") + "      ( " + argRecord.gamesPlayedNormal + " / " + argRecord.gamesPlayedHard + " )" +
				"\nCurrent Coins: " + argRecord.currentCoins.ToString("N0") + 
				"\nTotal Coins Collected: " + argRecord.totalCoins.ToString("N0") + 
				"\nCoins per Game (avg): " + coinsPerGame.ToString("N0") + 
				"\nTotal Close Calls: " + argRecord.totalCloseCalls.ToString("N0") + 
				"\n\nBest Hard Score: " + argRecord.highScoreHard.ToString("N2") + "\nBest Normal Score: " + argRecord.highScoreNormal.ToString("N2") + 
				"\n\nDistance Traveled: " + argRecord.totalDistance.ToString("N2") + "m\nAverage Distance Traveled: " + distPerGame.ToString("N2") + "m" +
				"\nDistance until next Level: " + argRecord.distForNextLevel.ToString("N2") + "m";
		}
		
		if(uniqueIDInfo != null)
		{
			uniqueIDInfo.text = "Service ID:\n" + argRecord.uniqueID;
		}
	}
	
	//Callback to be invoked when PlayerStatsInfoBehavior is activated
	//This is useful for forcing the UI to update, in instances
	//like Eligible Powerups and Donation Status
	void OnActive()
	{
		Messenger.Broadcast("RequestPlayerRecord");
	}	
}
