/*
 * Drives a scrollable leaderboard list. It turns the time and type popup selections and the
 * hard-mode checkbox into a score-server request, shows a loading row, and fills the grid when
 * results arrive. Control starts when OnActive asks for the player record. OnPlayerRecord stores
 * that record and broadcasts UpdateLeaderboardv2, which this component also listens for, so the
 * flow reaches OnSelectionChange and a GetScores request; a SetPlayer request is sent as well. No
 * request is sent until a player record has been received. Each refresh destroys the items in
 * rankCollection and builds new ones from tenItemPrefab, each holding up to ten rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpdateLeaderboardGuiv2 : MonoBehaviour
{
	//Prefabs
	public GameObject leaderboardType;
	public GameObject leaderboardTime;
	private UIPopupList uplTime;
	private UIPopupList uplType;
	public GameObject gameModeCheckbox;
	private UICheckbox gameModeCheckboxScript;
	public GameObject tenItemPrefab;
	public GameObject uiGrid;
	public UILabel subHeading;
	
	//Internals
	private Dictionary<GameManager.LeaderboardType, string> subHeadings = new Dictionary<GameManager.LeaderboardType, string>();
	private GameManager.PlayerRecord playerRecord;
	/// <summary>
	/// Set when a record arrives and never cleared. While it is false, OnSelectionChange sends
	/// nothing.
	/// </summary>
	private bool playerRecordValid;
	private UIDraggablePanel dp;
	private UIGrid ug;
	/// <summary>
	/// NGUI colour markup that starts the highlight on the local player's row; every highlighted
	/// string is closed with "[-]".
	/// </summary>
	private string uniqueColor = "[FF0000]";
	/// <summary>
	/// Holds one instantiated ten-row item and the child labels that CreateNewObject found in it.
	/// </summary>
	private struct ListItemType
	{
		public GameObject highItem;
		public Transform nameItem;
		public Transform rankItem;
		public Transform scoreItem;
		public Transform failItem;
		
		public UILabel nameL;
		public UILabel rankL;
		public UILabel scoreL;
	}
	/// <summary>
	/// The item objects currently under the grid, kept so the next refresh can destroy them.
	/// </summary>
	private List<GameObject> rankCollection = new List<GameObject>();
	private GameManager.LeaderboardTime lbTime;
	private GameManager.LeaderboardType lbType;
	private GameManager.GameMode gameMode;
	
	private void UpdateSubHeading(GameManager.LeaderboardType argType)
	{
		if(subHeading != null)
		{
			string newSubHeading = string.Empty;
			if(subHeadings.TryGetValue(argType, out newSubHeading))
			{
				subHeading.text = newSubHeading;
			}
		}
	}
	
	/// <summary>
	/// Popup text that matches no known option, or a missing popup, falls back to YourRank and All
	/// time. The game mode comes from the checkbox. For example, "- Top Players -" with "- Daily -"
	/// and the box ticked requests TopPlayers, Daily, Hard.
	/// </summary>
	private void OnSelectionChange()
	{
		GameManager.LeaderboardTime newTime = GameManager.LeaderboardTime.All;
		GameManager.LeaderboardType newType = GameManager.LeaderboardType.YourRank;
		
		if((uplTime != null) && (uplType != null))
		{
			//determine leaderboard Types
			if(uplType.selection == "- Your Rank -")
			{
				newType = GameManager.LeaderboardType.YourRank;
			}
			else if(uplType.selection == "- Top Players -")
			{
				newType = GameManager.LeaderboardType.TopPlayers;
			}
			else if(uplType.selection == "- High Scores -")
			{
				newType = GameManager.LeaderboardType.HighScores;
			}
			
			//determine time
			if(uplTime.selection == "- All Time -")
			{
				newTime = GameManager.LeaderboardTime.All;
			}
			else if(uplTime.selection == "- Weekly -")
			{
				newTime = GameManager.LeaderboardTime.Weekly;
			}
			else if(uplTime.selection == "- Daily -")
			{
				newTime = GameManager.LeaderboardTime.Daily;
			}
		}
		
		UpdateSubHeading(newType);
		
		GameManager.LeaderboardRequestRecord lrr;
		lrr.time = newTime;
		lrr.type = newType;
		lrr.mode = DetermineGameMode();
		
		// Without a player record the list is left as it is. Otherwise the loading row replaces
		// the old rows until LeaderboardCollection arrives.
		if(playerRecordValid)
		{
			SendGetScoresRequest(playerRecord, lrr);
			PresentLoadingMessage();
		}
	}
	
	private GameManager.GameMode DetermineGameMode()
	{
		GameManager.GameMode gm = GameManager.GameMode.Normal;
		// An unticked or missing checkbox means Normal.
		if((gameModeCheckboxScript != null) && gameModeCheckboxScript.isChecked)
		{
			gm = GameManager.GameMode.Hard;
		}
		return gm;
	}
	
	private void OnUpdateLeaderboardv2(GameManager.PlayerRecord argPlayerRec)
	{
		playerRecord = argPlayerRec;
		playerRecordValid = true;
		OnSelectionChange();
	}
	
	private void ReInit()
	{
		Init();
	}
	
	private void OnLevelWasLoaded(int level)
	{
		ReInit();
	}
	
	private void Awake()
	{
		// Listeners are added in Awake, so they exist before any object's Start broadcasts a
		// request.
		Messenger.AddListener<GameManager.PlayerRecord>        ("UpdateLeaderboardv2", OnUpdateLeaderboardv2);
		Messenger.AddListener<GameManager.PlayerRecord>        ("PlayerRecord",        OnPlayerRecord);
		Messenger.AddListener<List<ScoreServerManager.LeaderboardEntry>, ScoreServerManager.ScoreServerResponseType>("LeaderboardCollection",  OnLeaderboardCollection);
		
		// Needs a UIDraggablePanel on this object, and needs leaderboardTime, leaderboardType,
		// gameModeCheckbox and uiGrid assigned.
		dp = gameObject.GetComponent<UIDraggablePanel>();
		ug = uiGrid.GetComponent<UIGrid>();
		uplTime = leaderboardTime.GetComponent<UIPopupList>();
		uplType = leaderboardType.GetComponent<UIPopupList>();
		gameModeCheckboxScript = gameModeCheckbox.GetComponent<UICheckbox>();
		// The mode starts as Normal each time this component wakes.
		gameModeCheckboxScript.isChecked = false;
	}
		
	private void Init()
	{
	}
	
	private void Start()
	{
		Init();
		
		subHeadings.Add(GameManager.LeaderboardType.YourRank, "Your rank based on your [ff0000]Best Score[-] compared to the world");
		subHeadings.Add(GameManager.LeaderboardType.TopPlayers, "The top 100 players' [ff0000]Best Scores[-]");
		subHeadings.Add(GameManager.LeaderboardType.HighScores, "The 100 [ff0000]Highest Scores[-] in the world");
	}
	
	/// <summary>
	/// The fields are all zero because GetScores and SetPlayer requests still carry a ScoreRecord.
	/// </summary>
	private GameManager.ScoreRecord CreateEmptyScoreRecord()
	{
		GameManager.ScoreRecord sr;
		
		sr.closeCalls = 0;
		sr.coinMult   = 0;
		sr.coins      = 0;
		sr.distance   = 0f;
		sr.mode       = default(GameManager.GameMode);
		sr.score      = 0f;
		
		return (sr);
	}
	
	private void SendScoreServerRequest( ScoreServerManager.ScoreServerRequestType argReqTyep,
										 GameManager.PlayerRecord       argPlayer,
										 GameManager.ScoreRecord        argScore,
										 GameManager.LeaderboardRequestRecord argLeaderboardReq)
	{
		ScoreServerManager.ScoreServerRequest  ssr; 
		ssr.type              = argReqTyep;
		ssr.playerRecord      = argPlayer;
		ssr.scoreRecord       = argScore;
		ssr.leaderboardRecord = argLeaderboardReq;
		// Results come back through the LeaderboardCollection message that this component listens
		// for.
		Messenger.Broadcast<ScoreServerManager.ScoreServerRequest>("ScoreServerRequest", ssr);
	}
	
	private void SendSetPlayerRequest(GameManager.PlayerRecord argPlayerRec)
	{
		GameManager.LeaderboardRequestRecord lrr;
		// These leaderboard values are fixed; only the player record differs between SetPlayer
		// requests.
		lrr.mode = GameManager.GameMode.Normal;
		lrr.time = GameManager.LeaderboardTime.Daily;
		lrr.type = GameManager.LeaderboardType.YourRank; 
		SendScoreServerRequest(ScoreServerManager.ScoreServerRequestType.SetPlayer, argPlayerRec, CreateEmptyScoreRecord(), lrr);
	}
	
	private void SendGetScoresRequest(GameManager.PlayerRecord argPlayerRec, GameManager.LeaderboardRequestRecord argLrr)
	{
		SendScoreServerRequest(ScoreServerManager.ScoreServerRequestType.GetScores, argPlayerRec, CreateEmptyScoreRecord(), argLrr);
	}
	
	private void OnLeaderboardCollection(List<ScoreServerManager.LeaderboardEntry> argLbc, ScoreServerManager.ScoreServerResponseType argResponse)
	{
		Debug.Log("Received Leaderboard Collection - " + Time.time);
		PopulateLeaderboard(argLbc, argResponse);
	}
	
	private void OnPlayerRecord(GameManager.PlayerRecord argPlayerRec)
	{
		playerRecord = argPlayerRec;
		playerRecordValid = true;
		
		// While the object is inactive the record is only stored, and the next selection change
		// uses it.
		if(gameObject.activeInHierarchy)
		{
			// Through OnUpdateLeaderboardv2 this leads to OnSelectionChange and a GetScores
			// request.
			Messenger.Broadcast<GameManager.PlayerRecord>("UpdateLeaderboardv2", playerRecord);
			
			if(playerRecordValid)
			{
				SendSetPlayerRequest(playerRecord);
			}
		}
	}
	
	/// <summary>
	/// The reply to this request arrives in OnPlayerRecord.
	/// </summary>
	private void OnActive()
	{
		Debug.Log("Processing special items when activating...");
		Messenger.Broadcast("RequestPlayerRecord");
	}
	
	/// <summary>
	/// Looks up children by name, so the prefab needs "Server Fail Label", "Names Label", "Ranks
	/// Label" and "Scores Label"; if one is missing, the lookups below throw. The labels start
	/// empty, the scale is reset to one after reparenting, and the fail label starts hidden.
	/// </summary>
	private ListItemType CreateNewObject()
	{
		ListItemType lit;
		lit.highItem = (GameObject)Instantiate(tenItemPrefab);
		lit.failItem = lit.highItem.transform.FindChild("Server Fail Label");
		lit.highItem.name = "Rank Group - ";
		
		lit.nameItem = lit.highItem.transform.FindChild("Names Label");
		lit.rankItem = lit.highItem.transform.FindChild("Ranks Label");
		lit.scoreItem = lit.highItem.transform.FindChild("Scores Label");
		
		lit.nameL = lit.nameItem.gameObject.GetComponent<UILabel>();
		lit.rankL = lit.rankItem.gameObject.GetComponent<UILabel>();
		lit.scoreL = lit.scoreItem.gameObject.GetComponent<UILabel>();
		
		lit.nameL.text = string.Empty;
		lit.scoreL.text = string.Empty;
		lit.rankL.text = string.Empty;
		
		lit.highItem.transform.parent = uiGrid.transform;
		lit.highItem.transform.localScale = Vector3.one;
		
		lit.failItem.gameObject.SetActive(false);
		
		return (lit);
	}
	
	/// <summary>
	/// The fail label of a single item is reused for the loading text. Destroy takes effect at the
	/// end of the frame.
	/// </summary>
	private void PresentLoadingMessage()
	{
		dp.ResetPosition();
		
		foreach(GameObject g in rankCollection)
		{
			Destroy(g);
		}
		rankCollection.Clear();
		
		ListItemType lit = CreateNewObject();
	
		rankCollection.Add(lit.highItem);
		lit.highItem.name = "1 - Item";
		
		lit.failItem.gameObject.SetActive(true);
		UILabel ul = lit.failItem.gameObject.GetComponent<UILabel>();
		ul.text = "Leaderboard Loading...";
		
		lit.highItem.name = "Loading - Item";
		
		ug.repositionNow = true;
	}
	
	/// <summary>
	/// Rows are appended as lines to the current item's three labels, ten per item; when col
	/// reaches zero a new item is started. For example, 25 entries give "1 - Item", "11 - Item" and
	/// "21 - Item" with 10, 10 and 5 rows.
	/// </summary>
	private void PopulateLeaderboard(List<ScoreServerManager.LeaderboardEntry> argLbc, ScoreServerManager.ScoreServerResponseType argResponse)
	{
		dp.ResetPosition();
		
		List<ScoreServerManager.LeaderboardEntry> lbCollection = argLbc;
		foreach(GameObject g in rankCollection)
		{
			Destroy(g);
		}
		rankCollection.Clear();
		
		ListItemType lit = CreateNewObject();

		rankCollection.Add(lit.highItem);
		lit.highItem.name = "1 - Item";

		// An empty result keeps the fail label visible. Its text is set only for NetworkSuccess;
		// otherwise the prefab's text stays.
		if(lbCollection.Count == 0)
		{
			lit.failItem.gameObject.SetActive(true);
			lit.highItem.name = "Fail - Item";
			
			if(argResponse == ScoreServerManager.ScoreServerResponseType.NetworkSuccess)
			{
				UILabel ul = lit.failItem.GetComponent<UILabel>();
				if(ul != null)
				{
					ul.text = "No [FF0000]High Scores[-] Yet...\n\nNow's the perfect time to play!";
				}
			}
		}
		else
		{
			// When there are results the first item holds rows, so its fail label is destroyed.
			Destroy(lit.failItem.gameObject);
		}
		
		int rank = 1;
		int col = 10;
		
		foreach(ScoreServerManager.LeaderboardEntry l in lbCollection)
		{
			string nameString = string.Empty;
			string scoreString = string.Empty;
			string rankString = string.Empty;
			
			if(col == 0)
			{
				col = 10;
				lit = CreateNewObject();
				Destroy(lit.failItem.gameObject);
				lit.highItem.name = rank.ToString() + " - Item";
				rankCollection.Add(lit.highItem);
			}
			
			// The local player's row, matched by uniqueID, is coloured in all three columns, and
			// that name skips the profanity check.
			if(l.uniqueID == playerRecord.uniqueID)
			{
				nameString = uniqueColor + l.userName;
				scoreString = uniqueColor;
				rankString = uniqueColor;
			}
			else
			{
				nameString += ProfanityChecker.ProfaneCheck(l.userName);
			}
			
			// N0 adds group separators, so 1234567 becomes "1,234,567" in an English culture.
			scoreString += l.score.ToString("N0"); 
			// The shown rank comes from the entry; the local counter rank only names items.
			rankString += l.rank; 
			
			if(l.uniqueID == playerRecord.uniqueID)
			{
				nameString += "[-]";
				scoreString += "[-]";
				rankString += "[-]";
			}
			
			if((lit.nameL != null) && (lit.scoreL != null) && (lit.rankL != null))
			{
				lit.nameL.text += nameString + "\n";
				lit.scoreL.text += scoreString + "\n";
				lit.rankL.text += rankString + "\n";
			}
			
			rank++;
			col--;
		}
		
		ug.repositionNow = true;
	}
	
	void Update()
	{
		// Repositions the grid every frame, in addition to the repositionNow flag set after each
		// rebuild.
		ug.Reposition();
	}
}
