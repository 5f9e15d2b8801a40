/*
 * Moves a spawned helper at a fixed speed, counts down its lifetime and reports events while the
 * game is active. Awake subscribes to game-state and audio broadcasts, and Start asks for both so
 * the local copies fill in. Update, gated on the active state, reports distance moved, runs the
 * death timer and, for coin helpers, asks a parent to spawn coins. On death it spawns effects and
 * sends KillChild up the hierarchy so the owner removes it.
 */
using UnityEngine;

public class HelperBehavior : MonoBehaviour {
	public bool timedDeath = true;
	public float deathDelay = 5f;
	public float defaultSpawnCoinDelay = 0.01f;
	/// <summary>
	/// Starts at zero, so a coin helper spawns its first coin on its first active frame.
	/// </summary>
	public float spawnCoinDelay;
	public float constSpeed = 16f;
	public bool coinSpawner;
	/// <summary>
	/// Seconds left on the death timer below which the warning tween colors are set.
	/// </summary>
	private float animateThreshold = 2.5f;
	/// <summary>
	/// Holds the default state until the first GameStateChange broadcast arrives.
	/// </summary>
	private GameManager.GameStateRecord localGameState = new GameManager.GameStateRecord();
	
	// Seems like these prefabs would be better as an Instantiation property... than hard code...	
	public GameObject deathExplosion;
	public GameObject deathSoundEffect;
	public bool localAudioStatus = true;
	
	public float debugDistance;
	public Vector3 lastPos;
	
	private TweenColor healthTween;
	
	void Awake() {
		Messenger.AddListener <GameManager.GameStateRecord> ("GameStateChange", OnGameStateChange);
		Messenger.AddListener <bool> ("AudioStatus", OnAudioStatus);
	}
	
	void OnDestroy() {
		Messenger.RemoveListener <GameManager.GameStateRecord> ("GameStateChange", OnGameStateChange);
		Messenger.RemoveListener <bool> ("AudioStatus", OnAudioStatus);
	}
	
	// Use this for initialization
	void Initialize () {
		Messenger.Broadcast("RequestGameState");
		Messenger.Broadcast("RequestAudioStatus");
		
		// Random direction on the XY plane; FixedUpdate rescales velocity to constSpeed, so only
		// the direction of this push matters.
		rigidbody.AddForce(new Vector3(Random.Range(-1f,1f),Random.Range(-1f,1f),0f) * constSpeed);
		rigidbody.AddTorque(new Vector3(120f,0f,0f));
		lastPos = gameObject.transform.position;	
		
		Transform s = transform.FindChild("Warning");
		if (s != null) {
			healthTween = (TweenColor)s.gameObject.GetComponent(typeof(TweenColor));
			if (healthTween == null) {
				Debug.Log("Where is the Tween?");	
			}
		}
		// Start runs after a spawner sets fields on the new clone, so this replaces any deathDelay
		// given at spawn for coin helpers; 1 s is below animateThreshold, so their warning starts
		// at once.
		if (gameObject.tag == "PlayerHelper - Coins") {
			coinSpawner = true;
			deathDelay = 1f;
		}
	}
	
	// Use this for initialization
	void Start () {
		Initialize();
	}
	
	void OnAudioStatus(bool argStatus) {
		localAudioStatus = argStatus;	
	}
	
	void OnGameStateChange(GameManager.GameStateRecord argState) {
		localGameState = argState;	
	}
	
	void UpdateDistanceTraveled() {
		// Distance since the previous frame, because Update resets lastPos at the end of every
		// frame.
		float distance = Vector3.Distance(lastPos,gameObject.transform.position);
		debugDistance = distance;
		Messenger.Broadcast <float, Vector3> ("DistanceChange",distance,gameObject.transform.position);
	}
	
	void HandleSpawnCoin() {
		if (coinSpawner) {		
			spawnCoinDelay -= Time.deltaTime;
			// At 60 fps deltaTime is about 0.0167, which overruns the 0.01 s delay every frame, so
			// one coin spawns per active frame.
			if (spawnCoinDelay < 0f) {
				spawnCoinDelay = defaultSpawnCoinDelay;
				gameObject.SendMessageUpwards("SpawnCoin", gameObject.transform.position);
			}
		}
	}
	
	void HandleTimedDeath() {
		if (timedDeath) {
			deathDelay -= Time.deltaTime;
			
			// With the default 5 s, the warning colors are set from 2.5 s left until the timer
			// drops below zero.
			if (deathDelay < animateThreshold) {
				if (!healthTween.IsInvoking()) {
					healthTween.to = new Color(1f,0f,0f,0.8f);
					healthTween.from = new Color(1f,0f,0f,0f);
				}
			}
			
			if (deathDelay < 0f) {
				KillMyself();
			}
		}	
	}
	
	void FixedUpdate() {
		// Keeps the direction but forces the speed to constSpeed every physics step, so collisions
		// change heading but not speed.
		Vector3 vel = rigidbody.velocity.normalized;
		vel *= constSpeed;
		rigidbody.velocity = vel;
	}
	
	void KillMyself() {
		//Instantiate an explosion prefab... something cool here...
		//and play a little sound.. whoohweeee
		if (gameObject != null) {
			Vector3 pos = gameObject.transform.position;
			// Effects are placed at z = 2 whatever the helper's own depth.
			pos.z = 2f;
			//play a little sound...
			if (deathExplosion != null) {
				Instantiate(deathExplosion, pos, Quaternion.identity);
			}
			
			if ((deathSoundEffect != null) && (localAudioStatus)) {
				Instantiate(deathSoundEffect, pos, Quaternion.identity);	
			}
		}
		// Runs even when no effects are spawned; the parent's KillChild handler removes the helper
		// from its list and destroys it.
		SendMessageUpwards("KillChild",gameObject);				
	}
	
	
	void OnCollisionExit(Collision collisionInfo) {
		// Adds a random spin after each contact.
		rigidbody.AddTorque(new Vector3(Random.Range(-100,100),Random.Range(-100,100),Random.Range(-100,100)));			
	}
	
	void OnTriggerEnter (Collider other) {
		// Token and close-call checks pass this helper's collider so the other object handles the
		// hit.
		if (localGameState.gameState == GameManager.GameStates.GameActive) {
			//Check to see if it's a token...
			if (other.gameObject.tag == "Token") {
				other.gameObject.GetComponent<TokenBehavior>().HandleTrigger(gameObject.collider);	
			}
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (localGameState.gameState == GameManager.GameStates.GameActive) {
			//Check for other's tag...
			if (other.gameObject.tag == "CloseCall") {
				other.gameObject.GetComponent<CloseCallBehavior>().HandleTrigger(gameObject.collider);	
			}
		}
	}
	// Update is called once per frame
	void Update () {
		if (localGameState.gameState == GameManager.GameStates.GameActive) {
			UpdateDistanceTraveled();		
			
			HandleTimedDeath();
			HandleSpawnCoin();
		}
		// Updated in every state, so the first distance after a pause leaves out any movement made
		// while paused.
		lastPos = gameObject.transform.position;				
	}
}
