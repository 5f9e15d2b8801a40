/*
 * Uploads a finished run to a web score API whenever an UploadHighScore message arrives. OnChange
 * stores the record in uploadRecord and starts SendScores, which runs two upload chains two
 * seconds apart: one for the normal leaderboard and one for coins. Each chain posts the player's
 * details to editPlayer. If the XML reply has a success element it posts the score; otherwise it
 * creates the player and then posts the score. Every step reads the shared uploadRecord when it
 * runs, so a newer record received in between is the one that gets sent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class UpdateLeaderboardServer : MonoBehaviour
{
	private const string gameID    = "YOUR_GAME_ID";
	private const string apiKey    = "YOUR_API_KEY";
	private const int hardCoreID   = 1;
	private const int normalID     = 2;
	private const int coinTrackID  = 10;
	private GameManager.UploadScoreRecord uploadRecord;
	
	/// <summary>
	/// Hard maps to 1, Normal to 2 and any other mode to 1, and the coin flag overrides all of
	/// these with 10. For example, Normal with the coin flag gives 10.
	/// </summary>
	private int MapModeToDifficulty(GameManager.GameMode argMode, bool argCoinTracker)
    {
        int diffID = hardCoreID;
        if(argMode == GameManager.GameMode.Hard)
        {
            diffID = hardCoreID;
        }
        else if(argMode == GameManager.GameMode.Normal)
        {
            diffID = normalID;
        }
		
		if(argCoinTracker)
		{
			diffID = coinTrackID;
		}
		
        return (diffID);
    }

	IEnumerator UpdatePlayerInfo(bool argCoinLeaderboard)
    {
		WWWForm form = new WWWForm();
        string url = "https://api.scoreoid.com/v1/editPlayer";
		
		string deviceInfo = SystemInfo.deviceModel + " , " + SystemInfo.operatingSystem;
		string playerLevelInfo = uploadRecord.playerLevel + " , " + uploadRecord.playerDistMult;
		
		form.AddField("api_key", apiKey);
		form.AddField("game_id", gameID);
		form.AddField("response", "xml");
		
		form.AddField("username", uploadRecord.uniqueID);
		form.AddField("first_name", uploadRecord.userName);
		
		form.AddField("gold", uploadRecord.coins);
		// Total distance is sent with two decimals, so 1234.5 becomes "1234.50".
		form.AddField("xp", uploadRecord.totalDistance.ToString("0.00"));
		form.AddField("time_played", uploadRecord.gamesPlayed);
		form.AddField("platform", deviceInfo);
        form.AddField("current_level", playerLevelInfo);
		
		WWW www = new WWW(url, form);
		// Waits for the nested coroutine, which in turn starts the follow-up requests.
		yield return StartCoroutine(WaitForUpdatePlayerInfo(www, argCoinLeaderboard));
    }
	
	IEnumerator WaitForUpdatePlayerInfo(WWW www, bool argCoinLeaderboard)
	{
		yield return www;
		
		// check for errors
        if (www.error == null)
        {
            Debug.Log("WWW - Update Name Ok: " + www.text);
			//try to increment the score 
			if(RequestWasSuccessful(www.text))
			{
				UpdateScore(Convert.ToInt32(uploadRecord.score).ToString(), uploadRecord.earnedCoins.ToString(), argCoinLeaderboard);
			}
			else
			{
				//no username, create a player.
				CreatePlayer(argCoinLeaderboard);
			}
        }
        else
        {
            Debug.Log("WWW - Update Name Error: " + www.error);
        }
	}
	
	private void CreatePlayer(bool argCoinLeaderboard)
	{
		string url = "https://api.scoreoid.com/v1/createPlayer";
				
		WWWForm form = new WWWForm();
		
		string deviceInfo = SystemInfo.deviceModel + " , " + SystemInfo.operatingSystem;
		string playerLevelInfo = uploadRecord.playerLevel + " , " + uploadRecord.playerDistMult;
		
		form.AddField("api_key", apiKey);
		form.AddField("game_id", gameID);
		form.AddField("response", "xml");
		
		form.AddField("username", uploadRecord.uniqueID);
		form.AddField("first_name", uploadRecord.userName);
		
		form.AddField("gold", uploadRecord.coins);
		form.AddField("xp", uploadRecord.totalDistance.ToString("0.00"));
		form.AddField("time_played", uploadRecord.gamesPlayed);
		form.AddField("platform", deviceInfo);
        form.AddField("current_level", playerLevelInfo);
		
		WWW www = new WWW(url, form);
		// This coroutine is not awaited; the create reply is handled on its own.
		StartCoroutine(WaitForCreatePlayer(www, argCoinLeaderboard));
	}
	
	IEnumerator WaitForCreatePlayer(WWW www, bool argCoinLeaderboard)
	{
		yield return www;
		
		// check for errors
        if (www.error == null)
        {
            Debug.Log("WWW - Create Player Ok: " + www.text);
			
			if(RequestWasSuccessful(www.text))
			{
				//then update scores.
				UpdateScore(Convert.ToInt32(uploadRecord.score).ToString(), uploadRecord.earnedCoins.ToString(), argCoinLeaderboard);
			}
        }
        else
        {
            Debug.Log("WWW - Create Player Error: " + www.error);
        }
	}
	
	IEnumerator SendScores()
	{
		StartCoroutine(UpdatePlayerInfo(false));
		// The second chain starts two seconds after the first one starts, not after it completes.
		yield return new WaitForSeconds(2f);
		StartCoroutine(UpdatePlayerInfo(true));
	}
	
	void OnChange(GameManager.UploadScoreRecord argRecord)
	{
		uploadRecord = argRecord;
		
		StartCoroutine(SendScores());
	}
	
	private void UpdateScore(string argScore, string argData, bool argCoinLeaderboard)
	{
		string url = "https://api.scoreoid.com/v1/createScore";
		
		string realScore = string.Empty;
		string realData = string.Empty;
		
		// For the coin leaderboard the values swap roles: earned coins become the ranked score and
		// the run score goes into data. For example, score 4200 with 35 coins posts score 35 and
		// data 4200.
		if(argCoinLeaderboard)
		{
			realScore = argData;
			realData = argScore;
		}
		else
		{
			realData = argData;
			realScore = argScore;
		}
		
		
		WWWForm form = new WWWForm();
		form.AddField("api_key", apiKey);
		form.AddField("game_id", gameID);
		form.AddField("response", "xml");
		
		form.AddField("username", uploadRecord.uniqueID);
		form.AddField("platform", uploadRecord.platform);
		form.AddField("difficulty", MapModeToDifficulty(uploadRecord.leaderboard, argCoinLeaderboard));
		form.AddField("score", realScore);
		form.AddField("data", realData);
		
		WWW www = new WWW(url, form);
		
		StartCoroutine(WaitForScoreUpdate(www));
	}
	
	IEnumerator WaitForScoreUpdate(WWW www)
	{
		yield return www;
		
		// check for errors
        if (www.error == null)
        {
            Debug.Log("WWW - Update Score Ok: " + www.text);
        }
        else
        {
            Debug.Log("WWW - Update Score Error: " + www.error);
        }
	}
	
	private void Awake()
	{
		Messenger.AddListener<GameManager.UploadScoreRecord>("UploadHighScore", OnChange);	
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Returns true when an element named success appears anywhere in the reply. Text that is not
	/// well-formed XML can make the reader throw, and nothing here catches that.
	/// </summary>
	private bool RequestWasSuccessful(string argXML)
	{
		bool wasSuccesful = false;
		
		using(XmlReader reader = XmlReader.Create(new StringReader(argXML)))
		{

			//first test to see the player was created or updated.
			wasSuccesful = reader.ReadToFollowing("success");
		}
		
		return (wasSuccesful);
	}
}
