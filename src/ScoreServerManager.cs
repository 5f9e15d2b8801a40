/* This class will insure that the game hand off requests to the web server properly */


using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;


/* The Actual Score Server Manager (SSM) */
public class ScoreServerManager : MonoBehaviour {
	
	
	/// <summary>
	/// Count used as the limit when a leaderboard starts at rank 1. With the default value,
	/// GetScores builds the range string "1,100" from it.
	/// </summary>
	public int numOfScores = 100;
	/// <summary>
	/// How many places above the player's own rank a YourRank board starts. It is subtracted from
	/// the fetched rank, so rank 12 gives a start of 7.
	/// </summary>
	private int numOfPlayersAbovePlayerRank = 5;
	/// <summary>
	/// Row count asked for on a YourRank board. With the defaults the board covers the five players
	/// above, the player, and five below.
	/// </summary>
	private int numOfPlayersShownForPlayerRank = 11;

	
	/// <summary>
	/// One leaderboard row as built by ReadXMLScores. The rank is assigned locally by counting up
	/// from the starting rank; it is not read from the server response.
	/// </summary>
	public struct LeaderboardEntry {
		public int rank;
		public int	score;
		public string userName;
		public string uniqueID;
	};
	
	/* Request Types (to handle processing of a request) */
	public enum ScoreServerRequestType {
		SetPlayer = 0,
		GetPlayer,
		GetPlayerRank,
		SetScore,
		GetScores
	};
	
	
	/// <summary>
	/// Sent with the leaderboard list so that listeners can tell an empty board from a failed call.
	/// </summary>
	public enum ScoreServerResponseType {
		NetworkFail = 0,
		NetworkSuccess
	};
	
	
	/* Score Server Request -- to hold infromation about the server calls */
	public struct ScoreServerRequest {
		/// <summary>
		/// Selects the coroutine HandleRequest runs. The other fields are read only by the paths
		/// that need them, so fields a path does not use may stay at their defaults.
		/// </summary>
		public ScoreServerRequestType type;
		public GameManager.PlayerRecord playerRecord;
		public GameManager.ScoreRecord	scoreRecord;
		public GameManager.LeaderboardRequestRecord leaderboardRecord;
	};
	
	/* Scoreoid API Function Type */
	enum ScoreoidAPIFunctionType {
		/// <summary>
		/// These member names are appended to baseURL as endpoint names, so renaming one changes
		/// the request path it calls.
		/// </summary>
		editPlayer,
		createPlayer,
		getPlayerScores,
		getPlayerRank,
		setPlayerData,
		getPlayerData,
		createScore,
		getScores,
		getBestScores
	};
	
	
	/* Local Player Variables */
	private Dictionary<GameManager.LeaderboardTime, Dictionary<GameManager.GameMode, int>> localRankDictionary = new Dictionary<GameManager.LeaderboardTime, Dictionary<GameManager.GameMode, int>>();
	/// <summary>
	/// GetPlayerScores fills this with the player's best server score per mode, and UpdatePlayer
	/// reads it to decide which local high scores to upload. A mode whose query failed has no
	/// entry.
	/// </summary>
	private Dictionary<GameManager.GameMode, int> localServerHighScores = new Dictionary<GameManager.GameMode, int>();
	
	
	/* API Values */
	private const string baseURL = "https://api.scoreoid.com/v1/";
	private const string gameID = "YOUR_GAME_ID";
	private const string apiKey = "YOUR_API_KEY";
	/// <summary>
	/// Player-data key under which the serialized record is written and read back.
	/// ParsePlayerRecordXML also uses it as the name of the XML element to find.
	/// </summary>
	private const string saveDataKey = "playerRecord";

	/* Server Request Queue */
	Queue<ScoreServerRequest> serverRequestQueue = new Queue<ScoreServerRequest>();
	
	
	
	/* Application Level Helper Functions*/
	private string SerializePlayerRecord(GameManager.PlayerRecord argPlayerRecord) {
		
		/* Serialization -- Binary formatter can be found in "System.Runtime.Serialization.Formatters.Binary" */
		IFormatter formatter = new BinaryFormatter();      
		MemoryStream stream= new MemoryStream();      
		// The record is written in binary form in memory, then compressed and base64-encoded so it
		// can travel as a text form field.
		formatter.Serialize (stream, argPlayerRecord);
		
		/* Compression  -- Zip util is found in a utils file called ZipUtilities.cs lots of gimick and magic. */
		byte[] artifactBytes = ZipUtilities.Compress(stream.GetBuffer());
		stream.Close();
		
		
		/* Change for transport to a XML string and send converted to base64 */
		DeSerializePlayerRecord(Convert.ToBase64String(artifactBytes));
		
		// GenerateSetPlayerDataForm posts this text as "value", and DeSerializePlayerRecord undoes
		// the three steps in reverse order.
		return Convert.ToBase64String(artifactBytes);
	}
	
	/// <summary>
	/// Reverses SerializePlayerRecord: base64 decode, decompress, then binary deserialize through a
	/// custom binder. Null or empty input returns the default record. Malformed data throws, and
	/// ParsePlayerRecordXML catches that.
	/// </summary>
	private GameManager.PlayerRecord DeSerializePlayerRecord(string argSerializedPlayerRecord) {
		
		GameManager.PlayerRecord retVal;
		if(!string.IsNullOrEmpty(argSerializedPlayerRecord)) {
			/* Change to bytes... */
			byte[] compressedBytes = Convert.FromBase64String(argSerializedPlayerRecord);
 
 
			/* Decomporess */
			byte[] orgBytes = ZipUtilities.Decompress(compressedBytes);
 
 
			/* Deserialize */
			IFormatter formatterDes = new BinaryFormatter();
			// The binder from GameManager controls how stored type names are resolved while the
			// record is read back.
			formatterDes.Binder = new GameManager.SavedRecordBinder();
 
 
			/* Memory Stream Stuff */
			MemoryStream streamDes = new MemoryStream(orgBytes);

			
			retVal = (GameManager.PlayerRecord)formatterDes.Deserialize(streamDes);
		} else {
			// An empty stored value yields a fresh default record instead of an error.
			retVal = GameManager.GenerateDefaultPlayerRecord ();
		}

		Debug.Log ("--- Record Received from Server ---\n" + retVal.ToString ());
		return retVal;
	}
	
	/* ---------------------- *
	 * Coroutines for Actions *
	 * ---------------------- */
	
	IEnumerator HandleRequest(ScoreServerRequest argRequest) {
		
		Debug.Log ("HandleRequest Enter: " + Time.time);
		
		// Each case waits for its coroutine to finish, so MainCoroutine does not dequeue the next
		// request until all of this one's network calls are done.
		switch(argRequest.type) {
		  	case ScoreServerRequestType.GetPlayer:
					yield return StartCoroutine(GetPlayer (argRequest));
					break;
			case ScoreServerRequestType.GetPlayerRank:
					yield return StartCoroutine(GetPlayerRank (argRequest));
					break;
			case ScoreServerRequestType.GetScores:
					yield return StartCoroutine(GetScores (argRequest));
					break;
			case ScoreServerRequestType.SetPlayer:
					yield return StartCoroutine(UpdatePlayer (argRequest));
					break;
			case ScoreServerRequestType.SetScore:
					// A score submission posts the score first and then runs the full player
					// update. That update may post further scores if the local per-mode high
					// scores beat the server's.
					yield return StartCoroutine(CreateScore (argRequest));
					yield return StartCoroutine(UpdatePlayer (argRequest));
					break;
		};
		Debug.Log ("HandleRequest Exit:  " + Time.time);

	}
		
	/// <summary>
	/// Runs for the component's lifetime and handles at most one queued request at a time, yielding
	/// a frame between checks. While offline, requests stay queued and a log line is written every
	/// frame.
	/// </summary>
	IEnumerator MainCoroutine() {
		while(true) {
			
			/* If we are connected to the Internet and have a server request, handle it */
			if(Application.internetReachability != NetworkReachability.NotReachable) {
				if (serverRequestQueue.Count > 0) {
					Debug.Log ("MainCoroutine Enter: " + Time.time);
					// The request is removed before it runs, so one that fails at the server or
					// network is not put back or retried.
					yield return StartCoroutine(HandleRequest(serverRequestQueue.Dequeue()));
					Debug.Log ("MainCoroutine Exit:  " + Time.time);
			    }
			}
			else {
				Debug.Log ("Can't connect to the Internet to upload scores - " + Time.time);
			}
			
			// Yielding on every pass keeps the endless loop from blocking the frame.
			yield return null;
		}
	}
	
	
	/* --------------------- *
	 * Create Score Function *
	 * --------------------- */
	
	private GameManager.ScoreRecord CreateScoreRecord(int argScore, int argCoins, int argCloseCalls, int argCoinMult, float argDist, GameManager.GameMode argMode) {
		
		// Every field is set before return, as C# requires for a local struct. UpdatePlayer calls
		// this with zeros for everything except score and mode.
		GameManager.ScoreRecord scoreRecord;

		scoreRecord.coins = argCoins;
		scoreRecord.score = argScore;
		scoreRecord.closeCalls = argCloseCalls;
		scoreRecord.mode = argMode;
		scoreRecord.coinMult = argCoinMult;
		scoreRecord.distance = argDist;
		
		
		return scoreRecord;
	}
	
	
	/* ----------- *
	 * Core Events *
	 * ----------- */
	
	void Awake() {
		// Requests arrive only through this message, so other objects queue work without holding a
		// reference to this component.
		Messenger.AddListener<ScoreServerRequest>("ScoreServerRequest", OnScoreServerRequest);
	}
	
	void Init() {
	}
	
	void ReInit() {
		Init();	
	}
	
	
	
	/// <summary>
	/// Only queues the request. The network work happens later in MainCoroutine, in arrival order.
	/// </summary>
	void OnScoreServerRequest(ScoreServerRequest argReq) {
		
		serverRequestQueue.Enqueue (argReq);
		Debug.Log ("Received Score Server Request (" + argReq.type + "): " + serverRequestQueue.Count + " - " + Time.time);
	}
	
	void OnLevelWasLoaded(int level) {
		ReInit();
		
	}
	
	void Start() {
		// MainCoroutine is the only consumer of serverRequestQueue and is started once here.
		StartCoroutine(MainCoroutine ());

	}
	
	
	/* ------------------------------------ *
	 * Print Utils                          *
	 * ------------------------------------ */
	
	public static void PrintRankDictionary (Dictionary<GameManager.LeaderboardTime, Dictionary<GameManager.GameMode, int>> argDict) {
		string resultString = string.Empty;		
		
		/* Here is how you deal with a 2D dictionary */
		foreach(KeyValuePair<GameManager.LeaderboardTime, Dictionary<GameManager.GameMode, int>> t in argDict) {
			// Output is one line per time period, each followed by an indented line per mode, such
			// as "  Normal - 42".
			resultString += t.Key + "\n";
			
			/* Iterate through the Mode dictionary to get the rank per mode */
			foreach(KeyValuePair<GameManager.GameMode, int> cn in t.Value) {
				resultString += "  " + cn.Key + " - " + cn.Value + "\n";					
			}
		}
		Debug.Log ("--- Player Rank Table ---\n" + resultString);
	}
	
	public static void PrintLeaderboard (List<LeaderboardEntry> argBoard) {
		string resultString = string.Empty;		
		foreach (LeaderboardEntry t in argBoard) {
			resultString += t.rank + "  " + t.userName +  "  " + t.score + "  " + t.uniqueID + "\n";				
			
		}
		Debug.Log ("--- Leaderboard Table ---\n" + resultString);
	}
	
	public static void PrintServerHighScores (Dictionary<GameManager.GameMode, int> argScores) {
		string resultString = string.Empty;		
		foreach (KeyValuePair<GameManager.GameMode, int> t in argScores) {
			resultString += t.Key.ToString() + " - " + t.Value.ToString ()+ "\n";				
			
		}
		Debug.Log ("--- Server High Scores --\n" + resultString);
	}

	
	/* ------------------------------------ *
	 * Helper Functions for Scoreoid values *
	 * ------------------------------------ */
	
	private string SelectAPIDate(GameManager.LeaderboardTime argTime) {
		
		// A LeaderboardTime value with no case returns the empty string, and that is sent as
		// start_date unchanged.
		string retVal = string.Empty;
		
		switch(argTime) {
			/* If it is all time -- well all time... */
			case GameManager.LeaderboardTime.All:
					// All uses one fixed earliest date, so every stored score falls inside the
					// range.
					retVal = "2013-06-11";
					break;
			case GameManager.LeaderboardTime.Daily:
					// Daily starts at today's UTC date, with the year padded to four digits and
					// the month and day to two, matching the other cases.
					retVal = DateTime.UtcNow.Year.ToString("D4") + "-" + DateTime.UtcNow.Month.ToString("D2") + "-" + DateTime.UtcNow.Day.ToString("D2");
					break; 
			case GameManager.LeaderboardTime.Weekly:
				// Weekly starts seven days before now in UTC, so the window rolls forward daily
				// instead of aligning to a calendar week.
				DateTime weekAgo = System.DateTime.UtcNow.AddDays(-7);
				retVal = weekAgo.Year.ToString ("D4") + "-" + weekAgo.Month.ToString ("D2") + "-" + weekAgo.Day.ToString ("D2");
				break;
		
		}
		return retVal;
	} 

	
	/* ------------------------------ * 
	 * XML Helper Function FROM HELL  *
	 * Structure of XML base on each  *
     * response type from Scoreoid   *
	 * ------------------------------ */
	private string ReadXMLField(string argXML, string argField) {
		
		string retVal = string.Empty;
	
		
		/* http://msdn.microsoft.com/en-us/library/system.xml.xmltextreader.aspx */
		using(var textReader = new System.IO.StringReader( argXML))
		using(var xmlReader = System.Xml.XmlReader.Create(textReader))
		{
			// Only the first element with that name anywhere in the document is read. If there is
			// none, the result is the empty string.
			if(xmlReader.ReadToFollowing( argField))
			{
				retVal = xmlReader.ReadElementString(argField);
				
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// Any element named "error" anywhere in the response counts as a server-reported failure, even
	/// when the HTTP call itself succeeded.
	/// </summary>
	private bool ScoreoidReportedError(string argXML) {
		bool foundError = false;

		using(var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(argXML)))
		{
			if (foundError = xmlReader.ReadToFollowing("error")) {
				Debug.Log ("Scoreoid - Error: " + argXML);
			}
		}
			
		return foundError;
	}

	
	
	/* ---------------------------- * 
	 * Request Success Check Function  *
	 * To cover WWW and non WWW   *
	 * errors (like error groups    *
	 * in scoreoids "fail" response *
     * ---------------------------- */
	
	bool RequestWasSuccessful(WWW www) {
	
		bool success = true;
		
		// Transport errors are checked first; only a response that actually arrived is searched
		// for an error element. Every coroutine here parses a response only when this returns
		// true.
		if(www.error == null) {
			if(ScoreoidReportedError(www.text)) {
				success = false; 	/* If there is an error -- then return false */
							   		/* Error condition is reported in scoreoids XML return code */
			} else {
				success = true; 	/* Everything worked exactly as intented and we are happy panda bear */
			}
		
			
			
		} else {
			Debug.Log ("WWW - Error: " + www.error);
			success = false;   /* If something drastic happened, return false and we to go Scoreoid's FAQ */ 
		}
		
		return success;
	}
	
	
	/* ------------------------------ *
	 * Player Rank Retrieval Function *
	 * ------------------------------ */

	private WWWForm GeneratePlayerRankForm(string argID, GameManager.GameMode argMode, GameManager.LeaderboardTime argDate) {
		WWWForm form = new WWWForm ();
		form.AddField ("api_key", apiKey);
		form.AddField ("game_id", gameID);
		form.AddField ("response", "xml");
		form.AddField ("username", argID);
		// The mode's integer value is sent as "difficulty". GetScores, GetPlayerScores and
		// CreateScore use the same mapping, so a score is stored and queried under the same
		// number.
		form.AddField ("difficulty", Convert.ToString (Convert.ToInt32(argMode)));
		form.AddField ("start_date", SelectAPIDate (argDate));
		return form;
	}
	
	/// <summary>
	/// Asks the server for the player's rank in every time period and mode, one sequential request
	/// per pair, and rebuilds localRankDictionary from the answers. A pair whose request fails is
	/// left out of its period's inner dictionary.
	/// </summary>
	private IEnumerator GetPlayerRank(ScoreServerRequest argReq) {
		
		// Cleared first because Dictionary.Add throws on a key already present, and so that ranks
		// from an earlier call are not mixed in.
		localRankDictionary.Clear ();
		
		/* Setup server function string */
		string url = baseURL + ScoreoidAPIFunctionType.getPlayerRank;
		
		
		/* Make a call for each type of rank for each (mode/time) combo */
		foreach (GameManager.LeaderboardTime rankTime in Enum.GetValues(typeof(GameManager.LeaderboardTime))) {

			Dictionary<GameManager.GameMode, int> tmpRank = new Dictionary<GameManager.GameMode, int>();

	
			foreach (GameManager.GameMode rankMode in Enum.GetValues(typeof(GameManager.GameMode))) {
					/* Set the url */
					WWWForm form = GeneratePlayerRankForm (argReq.playerRecord.uniqueID, rankMode, rankTime);
					
					WWW www = new WWW(url, form);     
					yield return www;  
						
					if (RequestWasSuccessful (www)) {
					    Debug.Log ("GerPlayerRank Success (" + rankTime + "/" + rankMode + ") " + Time.time);
						tmpRank.Add (rankMode, Convert.ToInt32 (ReadXMLField (www.text, "rank")));
					}
			}
			// Added even when every mode failed, so a period key being present does not guarantee
			// a mode entry. GetScores checks both levels.
			localRankDictionary.Add (rankTime, tmpRank);
		}
		
		PrintRankDictionary (localRankDictionary);
			
	}

	
	
	/* -------------------------------- *
	 * Collection of Score ServerRetrieval Function *
	 * -------------------------------- */
	
	private WWWForm GenerateGetScoresForm(string argLimit, ScoreServerRequest argReq) {
		WWWForm form = new WWWForm ();
		form.AddField ("start_date", SelectAPIDate (argReq.leaderboardRecord.time));
		form.AddField ("api_key", apiKey);
		form.AddField ("game_id", gameID);
		// "limit" carries the "start,count" range string built by GetScores, such as "7,11", not
		// only a count.
		form.AddField ("limit", argLimit);
		form.AddField ("order_by", "score");
		form.AddField ("response", "xml");
		form.AddField ("difficulty", Convert.ToString (Convert.ToInt32(argReq.leaderboardRecord.mode)));


		return form;
	}
	
	/// <summary>
	/// Walks every player element in document order and numbers them from argStartingRank. The
	/// ranks therefore line up with the server's only because the request orders by score.
	/// </summary>
	private List<LeaderboardEntry> ReadXMLScores(string argXML, int argStartingRank) {
		
		/* -- No Allocs <- Big plus for game dev -- */
		LeaderboardEntry tmpLeaderboard;
		
		List<LeaderboardEntry> retVal = new List<LeaderboardEntry>();
		
		using(var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(argXML)))
		{
			/* The player rank is going to then determine the starting rank */
			int rank = argStartingRank;
			while (xmlReader.ReadToFollowing("player"))
			{
				tmpLeaderboard.rank = rank;
				rank++;
				
				// The unique ID is taken from whichever attribute comes first on the player
				// element, so attribute order in the response matters.
				xmlReader.MoveToFirstAttribute();
				tmpLeaderboard.uniqueID = xmlReader.Value;
				xmlReader.MoveToAttribute("first_name");
				tmpLeaderboard.userName = xmlReader.Value;
					
				/* Score Stuffs */
				xmlReader.ReadToFollowing("score");
				xmlReader.MoveToFirstAttribute();
				tmpLeaderboard.score = Convert.ToInt32(xmlReader.Value);
					
				retVal.Add (tmpLeaderboard);
			}
		}

		return retVal;
	}
	
	
	
	/// <summary>
	/// Picks the endpoint from the board type, works out the rank range, makes one request and
	/// always broadcasts LeaderboardCollection. If the call fails, the broadcast carries an empty
	/// list and NetworkFail.
	/// </summary>
	private IEnumerator GetScores(ScoreServerRequest argRequest) {
		
		Debug.Log ("GetScore Enter: (" + argRequest.scoreRecord.score + ") - " + Time.time);
		
		/* Setup URL */
		string url = baseURL;

		// HighScores uses getScores; every other type, YourRank included, uses getBestScores.
		if (argRequest.leaderboardRecord.type == GameManager.LeaderboardType.HighScores) {
			url += ScoreoidAPIFunctionType.getScores;
		} else {
			url += ScoreoidAPIFunctionType.getBestScores; 
		}
		
		/* Default to starting at rank 1 with up to 100 */
		int startingRank = 1;
		// Default range, "1,100" with the default numOfScores. The YourRank branch below replaces
		// it.
		string scoreRange = startingRank.ToString () + "," + numOfScores.ToString ();
		
		/* 
		 * If the request is for the player's rank display 
		 * Then we need to pull the player rank and display
		 * based on that.
		 */
		if (argRequest.leaderboardRecord.type == GameManager.LeaderboardType.YourRank) {		   

			/* In this case we need to get the player rank dictionary */
			yield return StartCoroutine(GetPlayerRank(argRequest));


			/* Get the current play rank */
			Dictionary<GameManager.GameMode, int> rankTouple; 
			// GetPlayerRank has just refilled localRankDictionary. Worked example: rank 12 becomes
			// start 7 with range "7,11", giving rows 7 to 17. Rank 3 becomes -2, which is clamped
			// to 1. If the lookup failed, startingRank stays 1 and the board starts at the top.
			if (localRankDictionary.TryGetValue(argRequest.leaderboardRecord.time, out rankTouple)) {
				int tmpRank = 1;
				// TryGetValue sets tmpRank to 0 on a miss, which is why startingRank is assigned
				// only inside the if.
				if (rankTouple.TryGetValue(argRequest.leaderboardRecord.mode, out tmpRank)) {
					startingRank = tmpRank;
				}
			}
		
			/* Adjust the rank to include players above in the rank ... */
			startingRank = startingRank - numOfPlayersAbovePlayerRank;
			
			/* If the rank comes back negative, set it to 1 */
			if (startingRank < 1) { startingRank = 1; }
			
			/* Alter the call to reflect the rank range */
			scoreRange = startingRank.ToString () + "," + numOfPlayersShownForPlayerRank.ToString ();
			
		} 

		// Stays empty when the request fails, so listeners always receive a list rather than null.
		List<LeaderboardEntry> tmpBoard = new List<LeaderboardEntry>();

		

		/* Default fail -- until it doesn't */
		ScoreServerResponseType serverSuccess = ScoreServerResponseType.NetworkFail;
		WWWForm form = GenerateGetScoresForm(scoreRange, argRequest);
		WWW www = new WWW(url, form);     

		yield return www;
			
		if(RequestWasSuccessful(www)) {
			
			Debug.Log ("GetScores Success (" + argRequest.leaderboardRecord.mode + "/" + argRequest.leaderboardRecord.time + "/" + argRequest.leaderboardRecord.type + ") " + Time.time);
			// Passing startingRank makes the local numbering match the range that was requested.
			tmpBoard = ReadXMLScores(www.text, startingRank);
			serverSuccess = ScoreServerResponseType.NetworkSuccess;
		}
			
		PrintLeaderboard(tmpBoard);
		// Sent on both the success and failure paths, so listeners must check serverSuccess before
		// trusting the list.
		Messenger.Broadcast<List<LeaderboardEntry>, ScoreServerResponseType>("LeaderboardCollection", tmpBoard, serverSuccess);
		Debug.Log ("GetScore Exit:  (" + argRequest.scoreRecord.score + ") - " + Time.time);
	}
	
	
	
	/* ---------------------- *
	 * Get Player Functions   * 
	 * ---------------------- */
	
	
	/* Add the api key fields.... */
	private WWWForm GenerateGetPlayerDataForm(ScoreServerRequest argReq) {
		
		WWWForm form = new WWWForm ();
		form.AddField ("api_key", apiKey);
		form.AddField ("game_id", gameID);
		form.AddField ("response", "xml");
		// The record is looked up by the player's uniqueID plus saveDataKey, the same pair
		// GenerateSetPlayerDataForm writes under.
		form.AddField ("username", argReq.playerRecord.uniqueID);
		form.AddField ("key", saveDataKey);
		
		return form;
	}
	
	/// <summary>
	/// Returns the default record unless an element named by saveDataKey is found and its text
	/// unpacks. An empty element goes through DeSerializePlayerRecord, which returns the default as
	/// well.
	/// </summary>
	private GameManager.PlayerRecord ParsePlayerRecordXML(string argXML) {
		
		/* Start with a defaulkt record */
		GameManager.PlayerRecord retVal = GameManager.GenerateDefaultPlayerRecord();
		
		using(var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(argXML))) {
			string key = saveDataKey;
			if(xmlReader.ReadToFollowing(key))
			{
				string tmpValue = xmlReader.ReadElementString(key);
				Debug.Log ("Value: " + tmpValue);
				/* A value that does not unpack to a player record leaves the default one */
				try {
					retVal = DeSerializePlayerRecord(tmpValue);
				} catch (Exception e) {
					Debug.LogError ("Player record not read: " + e.Message);
				}
			}
		}
		return retVal;
	}
	
	/* In this case create a request to access the player record info. See documentation for details
 	 * on the actual call portitiion (section after "getplayerdata")
	 * in addition to the message in LocalLeaderBoardSceneManager.cs */
	private IEnumerator GetPlayer(ScoreServerRequest argReq) {
		
		/* Defaulting to nil req - dev name sent */
		GameManager.PlayerRecord tmpPlayerRecord = GameManager.GenerateDefaultPlayerRecord();
				
		/* PHP URL Path -- depends on Scoreoid */
		string getPlayerDataUrl = baseURL + ScoreoidAPIFunctionType.getPlayerData;
 			
		/* PHP GetPlayerData Form */
		WWWForm getPlayerDataForm = GenerateGetPlayerDataForm (argReq);
 
		/* Create the Request for Each */
		WWW getPlayerDataWww = new WWW(getPlayerDataUrl, getPlayerDataForm);     

		yield return getPlayerDataWww;
		
		// On failure the default record is broadcast, so each GetPlayer request produces exactly
		// one ServerPlayerRecord message.
		if(RequestWasSuccessful (getPlayerDataWww)) {

			Debug.Log ("GetplayerData Retrieved 'Good' XML - " + getPlayerDataWww.text);
			
			/* Parse / DeSerialize the record for the User */
			tmpPlayerRecord = ParsePlayerRecordXML(getPlayerDataWww.text);
		} 
				
		Messenger.Broadcast<GameManager.PlayerRecord>("ServerPlayerRecord", tmpPlayerRecord);
	}
	
	

	
	/* ----------------------- *
	 * Update Player Functions *
	 * ----------------------- */
	
	/* Add the api key fields.... */
	private WWWForm GenerateSetPlayerDataForm(ScoreServerRequest argReq) {
		
		WWWForm form = new WWWForm ();
		
		/* Serialize UP !!!*/
		string value = SerializePlayerRecord (argReq.playerRecord);
		

		form.AddField ("api_key", apiKey);
		form.AddField ("game_id", gameID);
		form.AddField ("response", "xml");
		form.AddField ("username", argReq.playerRecord.uniqueID);
		form.AddField ("key", saveDataKey);
		// The base64 text from SerializePlayerRecord, which GetPlayer later reads back through
		// ParsePlayerRecordXML.
		form.AddField ("value", value);
		
		return form;
	}
	

	/* ----------------------------------------*
	 * Update Player -- this is first called based on leader board request */
	
	/* In this case create a request to access the player record info. See documentation for details
 		* on the actual call portitiion (section after "getplayerdata")
		* in addition to the message in LocalLeaderBoardSceneManager.cs */
	private IEnumerator UpdatePlayer(ScoreServerRequest argReq) {
		
		/* ScoreServerResponse */
		bool createOrEditSucceeded = false;
		// The same form is posted to editPlayer and, if that fails, to createPlayer, so both calls
		// send identical fields.
		WWWForm playerform = new WWWForm ();
		
		/* URLs */
		string editPlayerUrl = baseURL + ScoreoidAPIFunctionType.editPlayer;
		string createPlayerUrl = baseURL + ScoreoidAPIFunctionType.createPlayer;
		// The platform field joins device model and OS with " , " between them.
		string deviceInfo = argReq.playerRecord.deviceModel + " , " + argReq.playerRecord.deviceOS;
		// current_level carries the player level and distance multiplier together in one field.
		string playerLevelInfo = argReq.playerRecord.playerLevel + " , " + argReq.playerRecord.playerDistMult;
		
		/* Add the api key fields.... and other stuff */
		playerform.AddField ("api_key", apiKey);
		playerform.AddField ("game_id", gameID);
		playerform.AddField ("response", "xml");
		playerform.AddField ("username", argReq.playerRecord.uniqueID);
		playerform.AddField ("first_name", argReq.playerRecord.userName);
		playerform.AddField ("platform", deviceInfo);
		playerform.AddField ("current_level", playerLevelInfo);
		
		/* Create the Request for Each */
		WWW editPlayerWww = new WWW(editPlayerUrl, playerform);     

		yield return editPlayerWww;
	
		/* The first call is to editPlayer PHP - no error was found -- case this is scoreoids webAPI  */
		if (RequestWasSuccessful (editPlayerWww)) {
		
			/* Dig up the Response Value */
			Debug.Log ("UpdatePlayer Success (editPlayer) - " + Time.time);

			createOrEditSucceeded = true;
		
		} else {
			
			// Reached when editPlayer failed for any reason, transport or server-reported, and
			// retries the same data as a new player.
			WWW createPlayerWww = new WWW(createPlayerUrl, playerform);      
			
			
			yield return createPlayerWww;
			
			if (RequestWasSuccessful (createPlayerWww)) {
				
				Debug.Log ("UpdatePlayer Success (createPlayer) - " + Time.time);
				
				createOrEditSucceeded = true;
			}
		}
		
		
		/* If we are here then we have succeeded in creating or updating... we uploaded the values to scoreoid */
		/* Now, we can add the profile information managed by */
		/* The set/get playerData functions. In here we need to upload in the value variable
       * The Serialized record for the player.
       * Additionally, we then need to upload the high score from normal and hard modes so the device will know
       * Which to show in the app.
      */
		if (createOrEditSucceeded) {

			/* epic string for setPlayerData */
			string setPlayerDataUrl = baseURL + ScoreoidAPIFunctionType.setPlayerData;
			
			/* PHP SetPlayerData Form */
			WWWForm setPlayerDataForm = GenerateSetPlayerDataForm (argReq);
			
			/* Create the Request for Each */
			WWW setPlayerDataWww = new WWW(setPlayerDataUrl, setPlayerDataForm);     
			
			// The setPlayerData result is only logged. The score comparison below runs whether or
			// not it succeeded.
			yield return setPlayerDataWww;
			
			
			if (RequestWasSuccessful (setPlayerDataWww)) {
				Debug.Log ("SetplayerData Success - " + Time.time);
			}	
			
			/* 
			 * Once we upload information
			 * We need to as ourselves what is the server currently thinks our
			 */
			yield return StartCoroutine(GetPlayerScores(argReq));
			
			
			/* Normal mode upload local high score */
			int serverScore = 0;
			
			
			// GetPlayerScores has just refilled localServerHighScores, and a mode missing from it
			// is skipped. Example: a server Normal score of 800 against a local highScoreNormal of
			// 1200 posts a 1200 score with zero coins. An equal or lower local score posts
			// nothing.
			if (localServerHighScores.TryGetValue (GameManager.GameMode.Normal, out serverScore)) {
				if (serverScore < Convert.ToInt32 (argReq.playerRecord.highScoreNormal)) {
					// Assigning the struct copies it, so only the copy's scoreRecord changes and
					// argReq keeps its own.
					ScoreServerRequest tmpReq = argReq;
					
					tmpReq.scoreRecord = CreateScoreRecord (
									Convert.ToInt32 (argReq.playerRecord.highScoreNormal), 
									0, 
									0, 
									0, 
									0.0f, 
									GameManager.GameMode.Normal);

					yield return StartCoroutine(CreateScore(tmpReq));

				}
			}
			
			/* Hard mode upload local high score */
			if (localServerHighScores.TryGetValue (GameManager.GameMode.Hard, out serverScore)) {
				// Same comparison for Hard mode, reusing serverScore, which TryGetValue
				// overwrites.
				if (serverScore < Convert.ToInt32 (argReq.playerRecord.highScoreHard)) {
					
					ScoreServerRequest tmpReq = argReq;
					
					tmpReq.scoreRecord = CreateScoreRecord (
								Convert.ToInt32 (argReq.playerRecord.highScoreHard), 
								0, 
								0, 
								0, 
								0.0f, 
								GameManager.GameMode.Hard);
					
				    yield return StartCoroutine(CreateScore(tmpReq));
				}
			}
		}
	}
	
	/* ---------------------------------------------------- *
	 * Player Scores -- Helper Functions for UpdatePlayer   */
	
	private WWWForm GenerateGetPlayerSocresForm(ScoreServerRequest argReq, GameManager.GameMode argMode) {
		
		WWWForm form = new WWWForm ();
		
		form.AddField ("api_key", apiKey);
		form.AddField ("game_id", gameID);
		// Limit 1 with descending score order asks for only the player's best score in the given
		// mode.
		form.AddField ("limit", 1);
		form.AddField ("username", argReq.playerRecord.uniqueID);
		form.AddField ("order_by", "score");
		form.AddField ("order", "desc");
		form.AddField ("response", "xml");
		form.AddField ("difficulty", Convert.ToString (Convert.ToInt32(argMode)));
		
		return form;
	}
	
	/// <summary>
	/// Reads the score attribute of the first score element and returns 0 if there is none, so any
	/// positive local high score beats a mode the player never scored in.
	/// </summary>
	private int ParsePlayerHighScoreXML (string argXML, GameManager.GameMode argMode) {
		
		/* Start with a defaulkt record */
		int retVal = 0;
		
		using(var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(argXML))) {			
			
			if(xmlReader.ReadToFollowing("score"))
			{
				if (xmlReader.MoveToAttribute("score")) {
					retVal = Convert.ToInt32 (xmlReader.Value);
				}
			
			}
		}

		return retVal;
	}
	
	/// <summary>
	/// Two sequential requests, Normal then Hard. Each fills localServerHighScores only when it
	/// succeeds.
	/// </summary>
	private IEnumerator GetPlayerScores(ScoreServerRequest argReq) {
		
		Debug.Log ("GetPlayerScore - Enter: " + Time.time);

		/* PHP URL Path -- depends on Scoreoid */
		string url = baseURL + ScoreoidAPIFunctionType.getPlayerScores;
		
		
		/* Reset the local server high scores */
		localServerHighScores.Clear();
		
		
		/* Normal Mode */
		WWWForm form = GenerateGetPlayerSocresForm(argReq, GameManager.GameMode.Normal);
		WWW www = new WWW(url, form);   

		yield return www;
		
		/* Parse the high scores for normal and put into the local array */
		if (RequestWasSuccessful(www)) {
			// Add cannot hit a duplicate key because the dictionary was cleared at entry.
			localServerHighScores.Add (GameManager.GameMode.Normal, ParsePlayerHighScoreXML(www.text, GameManager.GameMode.Normal));		
		}
		
		/* Hard Mode */
		form = GenerateGetPlayerSocresForm(argReq, GameManager.GameMode.Hard);
		www = new WWW(url, form);     

		yield return www;
		
		/* Parse the high scores for hard and put into the local array */
		if (RequestWasSuccessful (www)) {
			localServerHighScores.Add (GameManager.GameMode.Hard, ParsePlayerHighScoreXML(www.text, GameManager.GameMode.Hard));		
		}
		
		PrintServerHighScores (localServerHighScores);
		Debug.Log ("GetPlayerScore - Exit:  " + Time.time);
	}
	
	
	/* --------------------------------------- */
	
		
	/* ------------------------------ *
	 * Create Score/HighScore Support *
	 * ------------------------------ */
	
	private IEnumerator CreateScore(ScoreServerRequest argReq) {
		
		/* Set the url */
		string url = baseURL + ScoreoidAPIFunctionType.createScore.ToString ();
		
		WWWForm form = new WWWForm ();
		
		
		int score = Convert.ToInt32(argReq.scoreRecord.score);
		
		form.AddField ("api_key", apiKey);
		form.AddField ("game_id", gameID);
		form.AddField ("response", "xml");
		form.AddField ("username", argReq.playerRecord.uniqueID);
		// For scores, "platform" is the record's versionInfo, while UpdatePlayer sends device
		// details under the same field name.
		form.AddField ("platform", argReq.playerRecord.versionInfo);
		form.AddField ("difficulty", Convert.ToString (Convert.ToInt32(argReq.scoreRecord.mode)));
		form.AddField ("score", Convert.ToString(score));
		// The coin count travels in the score's free "data" field; the other ScoreRecord fields
		// except mode and score are not sent.
		form.AddField ("data", Convert.ToString (argReq.scoreRecord.coins));
		
		
		/* Create the Request for Each */
		WWW www = new WWW(url, form);     
		yield return www;

		
		// The result is only logged, with no broadcast or retry, so callers cannot learn whether
		// the score was stored.
		if(RequestWasSuccessful(www)) {
			Debug.Log ("CreateScore Success (" + score + ") - " + Time.time);
		}
	}
}
