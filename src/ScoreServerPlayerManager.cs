/*
 * Shows on a label the player record the server returns. Four seconds after Start it broadcasts a
 * GetPlayer request, and ScoreServerManager later answers with a ServerPlayerRecord message whose
 * text goes into testLabel. The listener is added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class ScoreServerPlayerManager : MonoBehaviour {
	
	/* *** UI Labels for Testing *** */
	public UILabel testLabel;


	/* -------------------------- *
	 * Real Core Functions OFtner * 
	 * -------------------------- */

	void Awake() {
		Messenger.AddListener<GameManager.PlayerRecord>("ServerPlayerRecord", OnServerPlayerRecord);
	}

	void OnDestroy() {
		Messenger.RemoveListener<GameManager.PlayerRecord>("ServerPlayerRecord", OnServerPlayerRecord);
	}

	void OnServerPlayerRecord(GameManager.PlayerRecord argRec) {
		testLabel.text = argRec.ToString ();
	}
	

	// Use this for initialization
	void Start () {
		
		// Invoke looks the method up by name, so renaming RequestPlayer silently stops the delayed
		// request.
		Invoke("RequestPlayer", 4f);
			
		}
		
		void RequestPlayer() {

			// Unset fields start at zero or null. The GetPlayer path reads only playerRecord.
			ScoreServerManager.ScoreServerRequest tmpReq = default(ScoreServerManager.ScoreServerRequest);

			tmpReq.playerRecord = GameManager.GenerateDefaultPlayerRecord();
			tmpReq.playerRecord.uniqueID = "11111111-2222-3333-4444-555555555555";

			
			tmpReq.leaderboardRecord.mode = GameManager.GameMode.Normal;
			tmpReq.leaderboardRecord.time = GameManager.LeaderboardTime.All;
			tmpReq.leaderboardRecord.type = GameManager.LeaderboardType.HighScores;
			
			tmpReq.scoreRecord.closeCalls = 0;
			tmpReq.scoreRecord.coinMult = 0;
			tmpReq.scoreRecord.coins = 0;
			tmpReq.scoreRecord.distance = 0.0f;
			tmpReq.scoreRecord.score = 0;
			tmpReq.scoreRecord.mode = GameManager.GameMode.Normal;

			tmpReq.type = ScoreServerManager.ScoreServerRequestType.GetPlayer;

			Messenger.Broadcast<ScoreServerManager.ScoreServerRequest>("ScoreServerRequest", tmpReq);
		}
		
		
		
		// Update is called once per frame
		void Update () {
			
		}
	}
