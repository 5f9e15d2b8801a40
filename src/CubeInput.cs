/*
 * Drives a player cube that bounces at a fixed speed, reports how far it moves each frame, and
 * dies when its death timer runs out. It subscribes to level, game state, health and audio
 * broadcasts in Awake, then in Start sends its requests and gives the body its launch push. While
 * the game is active, Update broadcasts the per-frame distance and counts down the timed death,
 * and FixedUpdate holds the speed at constSpeed. Token and close-call triggers are passed on to
 * those objects' own handlers, and death removes listeners, spawns effects and sends KillChild
 * upwards.
 */
using UnityEngine;
using System;

public class CubeInput : MonoBehaviour {
	
	public bool timedDeath;
	public float deathDelay;
	public GameObject smokeTrail;
	private GameManager.GameStateRecord localGameState;
	
	public GameObject deathExplosion;
	public GameObject deathSoundEffect;
	public float debugDistance;
	
	private TweenColor healthTween;
	private float defaultConstSpeed = 10f;
	private float maxConstSpeed = 16f;
	public float constSpeed = 10f;
	private float maxHealth = 100f;
	private float animateThreshold = 25f;
	public bool localAudioStatus = true;
	
    public Vector3 lastPos;
	void Awake(){
		Messenger.AddListener("LevelUp", new Callback(OnLevelChange));
		Messenger.AddListener<GameManager.GameStateRecord>("GameStateChange",
																new Callback<GameManager.GameStateRecord>(OnGameStateChange));
		Messenger.AddListener<float>("Health", new Callback<float>(OnHealthChange));
		Messenger.AddListener<float>("MaxHealth", new Callback<float>(OnMaxHealthChange));
		Messenger.AddListener<bool>("AudioStatus", new Callback<bool>(OnAudioStatus));
	}
	
	void RemoveListeners(){
        Messenger.RemoveListener<float>("Health", new Callback<float>(OnHealthChange));
		Messenger.RemoveListener("LevelUp", new Callback(OnLevelChange));
        Messenger.RemoveListener<bool>("AudioStatus", new Callback<bool>(OnAudioStatus));
        Messenger.RemoveListener<float>("MaxHealth", new Callback<float>(OnMaxHealthChange));
        Messenger.RemoveListener<GameManager.GameStateRecord>("GameStateChange", new Callback<GameManager.GameStateRecord>(OnGameStateChange));
	}
	
	void OnAudioStatus(bool argStatus){
		localAudioStatus = argStatus;
	}
	
	void OnGameStateChange(GameManager.GameStateRecord argState){
		localGameState = argState;
		switch(localGameState.gameState){
		case GameManager.GameStates.GameActive:
			break;
		case GameManager.GameStates.GameOver:
			break;
		case GameManager.GameStates.GamePaused:
			break;
		case GameManager.GameStates.Loading:
			break;
		}
	}
	/// <summary>
	/// Each LevelUp adds 1 until the speed reaches 16; from the default 10 that takes six
	/// level-ups.
	/// </summary>
	void OnLevelChange(){
		if(constSpeed < maxConstSpeed){
			constSpeed += 1f;
		}
	}
	void OnMaxHealthChange(float argChange){
		maxHealth = argChange;
		// The low-health warning starts below a quarter of max health, e.g. below 25 for a max of
		// 100.
		animateThreshold = maxHealth * .25f;
	}
	void OnHealthChange(float argChange){
		// Below the threshold the warning tween fades red up to 0.8 alpha; otherwise both ends are
		// fully transparent, so the warning stays invisible.
		if(argChange < animateThreshold){
			healthTween.to = new Color(1f, 0f, 0f, .8f);
			healthTween.from = new Color(1f, 0f, 0f, 0f);
		} else {
			healthTween.to = new Color(1f, 0f, 0f, 0f);
			healthTween.from = new Color(1f, 0f, 0f, 0f);
		}
	}
	
	void ResetObject(){
		Messenger.Broadcast("RequestBoardDim");
		constSpeed = defaultConstSpeed;
	}
	
	void Initialize(){
		// Listeners are registered in Awake, so they are in place before these requests go out.
		Messenger.Broadcast("RequestGameState");
		Messenger.Broadcast("RequestAudioStatus");
		// The push sets the launch direction; FixedUpdate then rescales the velocity to
		// constSpeed.
		rigidbody.AddForce(new Vector3(1f, .5f, 0) * constSpeed);
		rigidbody.AddTorque(new Vector3(120f, 0f, 0f));
		lastPos = gameObject.transform.position;
		//Stuff to do with the healthTween
		Transform tempWarning = this.transform.FindChild("Warning");
		if(tempWarning != null){
			healthTween = tempWarning.gameObject.GetComponent<TweenColor>();
			if(healthTween == null){
				Debug.Log("Where is the Tween?");
			}
		}
		// Calling with 100 sets the tween colours before any health broadcast arrives; with the
		// default threshold of 25 the warning stays transparent.
		OnHealthChange(100f);
	}
	
	void Start () {
		Initialize();
	}
	
	void UpdateDistanceTraveled(){
		// lastPos is refreshed at the end of every Update, so this is the distance covered in one
		// frame only.
		float distance = Vector3.Distance(lastPos, gameObject.transform.position);
		debugDistance = distance;
		Messenger.Broadcast<float, Vector3>("DistanceChange", distance, gameObject.transform.position);
	}
	
	void Update () {
		if(localGameState.gameState == GameManager.GameStates.GameActive){
			UpdateDistanceTraveled();
			HandleTimedDeath();
		}
		// Refreshed even outside active play, so the first active frame does not report movement
		// made while paused.
		lastPos = gameObject.transform.position;
	}
	
	void HandleTimedDeath(){
		if(timedDeath){
			deathDelay -= Time.deltaTime;
			
			// With under 5 seconds left, the warning tween switches to the visible red fade.
			if(deathDelay < 5 && !healthTween.IsInvoking()){
				healthTween.to = new Color(1f,0f,0f,.8f);
				healthTween.from = new Color(1f,0f,0f,0f);
			}
			if(deathDelay < 0){
				HandleDeath();
			}
		}
	}
	
	void FixedUpdate(){
		// Normalizing then scaling keeps the direction but fixes the magnitude at constSpeed; a
		// zero velocity stays zero because its normalized form is zero.
		Vector3 fixVelocity = rigidbody.velocity;
		//Normalize to a vector with a magnitude of 1
		fixVelocity = fixVelocity.normalized;
		//Multiply that by the const speed setting
		fixVelocity *= constSpeed;
		rigidbody.velocity = fixVelocity;
	}
	
	//Handle death for the Cube
	void HandleDeath(bool argForceDeath = false){
		// Listeners are removed first so broadcasts stop reaching this object.
		RemoveListeners();
		
		KillMyself();
	}
	
	void KillMyself(){
		if(gameObject != null){
			Vector3 myPosition = gameObject.transform.position;
			// z = 2 puts the explosion and sound objects at a fixed depth.
			myPosition.z = 2f;
			if(deathExplosion != null){
				Instantiate(deathExplosion,
				            myPosition,
				            Quaternion.identity);
			}
			if(deathSoundEffect != null && localAudioStatus){
				Instantiate(deathSoundEffect,
				            myPosition,
				            Quaternion.identity);
			}
			Messenger.Broadcast("ShakeCamera");
		}
		// Nothing here destroys the object; removal is left to whichever ancestor handles
		// KillChild.
		SendMessageUpwards("KillChild", gameObject);
	}
		
	void OnCollisionExit (Collision collisionInfo) {
    // Adds a random spin as the cube bounces away, each axis drawn from -100 to 99 since the
    // integer Range excludes its maximum.
    rigidbody.AddTorque(new Vector3(UnityEngine.Random.Range(-100, 100), 
	                                      UnityEngine.Random.Range(-100, 100), 
	                                      UnityEngine.Random.Range(-100, 100))); 
  }
	
	void OnTriggerEnter(Collider other){
		if(localGameState.gameState == GameManager.GameStates.GameActive){
			if(other.gameObject.tag == "Token"){
				other.GetComponent<TokenBehavior>().HandleTrigger(gameObject.collider);
			}
		}
	}
	
	/// <summary>
	/// A close call counts when the cube leaves the zone, not when it enters.
	/// </summary>
	void OnTriggerExit(Collider other){
		if(localGameState.gameState == GameManager.GameStates.GameActive){
			if(other.gameObject.tag == "CloseCall"){
				other.GetComponent<CloseCallBehavior>().HandleTrigger(gameObject.collider);
			}
		}
	}
}
