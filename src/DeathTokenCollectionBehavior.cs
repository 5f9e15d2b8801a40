//Destroys the closest token when the player is hit by deathbomb

using UnityEngine;

public class DeathTokenCollectionBehavior : MonoBehaviour {
	private TokenCollectionManager tcm;
	//Keep track of the bomb position
	private Vector3 localBombPosition = Vector3.zero;
	
	void OnLevelUp(){
		if(tcm != null){
			// Each level raises the token cap by one.
			tcm.maxNumOfTokens++;
		}
	}
	
	void OnKillDeathCube(bool argKillAll){
		// True clears every token and shakes the camera. False removes only the token nearest the
		// last reported cube position.
		if(argKillAll){
			tcm.DestroyAllTokens();
			Messenger.Broadcast("ShakeCamera");
		} else {
			tcm.DestroyTokenNearPosition(localBombPosition);
		}
	}
	
	void OnDistanceChange(float argDist, Vector3 argPos){
		// Only the position is kept. It is the target for nearest-token removal.
		localBombPosition = argPos;
	}
	
	void Awake(){
		Messenger.AddListener("LevelUp", new Callback(OnLevelUp));
        Messenger.AddListener<bool>("KillDeathCube", new Callback<bool> (OnKillDeathCube));
        Messenger.AddListener<float, Vector3>("DistanceChange", new Callback<float, Vector3>(OnDistanceChange));
	}

	// Use this for initialization
	void Start () {
		tcm = gameObject.GetComponent<TokenCollectionManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
