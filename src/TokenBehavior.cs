/*
 * Drives one collectible token from spawn to removal. Start grows it from a tenth of its size to
 * its spawned size with a scale tween whose finish calls ToggleActivate, and only then do trigger
 * handling and the countdown work. HandleTrigger, called from outside, sends contact by a Player
 * or bombs-tagged object into HandleDeath. HandleDeath reports health and score, spawns effects
 * and asks the parent to remove the token through KillChild. Max health and audio status arrive
 * through Messenger listeners added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class TokenBehavior : MonoBehaviour {

	private float maxHealth = 45;
	public string deathEvent;
	private bool markedForDeath;
	public bool alwaysOn = false;
	/// <summary>
	/// Stays false until the grow tween finishes and ToggleActivate flips it, so HandleTrigger and
	/// the countdown ignore the token until then.
	/// </summary>
	private bool iAmActive = false;
	public bool localAudioStatus = true;
	//
	public float broadcastHealth;
	public float health;
	public int score;
	//
	public bool timedDeath;
	public float lifespan = 10.0f;
	public bool randomLifespan = false;
	public Vector2 randomLifespanRange = new Vector2(20.0f, 40.0f);
	//
	public bool rotateInitially;
	public bool randomRotation;
	public Vector3 initialRotation = Vector3.zero;
	public Vector3 randomRotationRange = new Vector3(0, 0, 360);
	//
	public GameObject tokenDeathEffectPrefab;
	public GameObject tokenDeathSoundEffectPrefab;
	public GameObject alternateDeathEffectPrefab;
	public GameObject alternateDeathSoundEffectPrefab;
	//
	public GameObject debugHealthText;
	private Transform countDown;
	private GameManager.GameStateRecord localGameState;
	//
	private TweenScale ts;
	private Vector3 smallScale = new Vector3(0.1f, 0.1f, 0.1f);
	private Vector3 largeScale = Vector3.one;
	
	private void OnAudioStatus(bool argStatus){
		this.localAudioStatus = argStatus;
	}
	
	private void OnMaxHealthChange(float argChange) {
		maxHealth = argChange;
		// Treats health as a percentage of the current max: maxHealth 45 and health 20 give
		// broadcastHealth 9.
		broadcastHealth = maxHealth * (health/100);
	}

	void OnGameStateChange(GameManager.GameStateRecord argState) {
		localGameState = argState;
	}
	
	private void SpawnDeathEffect(bool argUseAlternate){
		if(argUseAlternate){
			// Overwrites the primary prefab fields; HandleDeath removes the token right after this
			// call.
			this.tokenDeathEffectPrefab = alternateDeathEffectPrefab;
			this.tokenDeathSoundEffectPrefab = alternateDeathSoundEffectPrefab;
		}
		
		if(tokenDeathEffectPrefab != null){
			Vector3 tempPosition = gameObject.transform.position;
			// Both effects spawn 5 units toward negative z from the token.
			tempPosition.z -= 5;
			Instantiate(tokenDeathEffectPrefab, tempPosition, Quaternion.identity);
		}

		if(tokenDeathSoundEffectPrefab != null && this.localAudioStatus){
			Vector3 tempPosition = gameObject.transform.position;
			tempPosition.z -= 5;
			GameObject.Instantiate(tokenDeathSoundEffectPrefab, tempPosition, Quaternion.identity);
		}
	}
	
	private void HandleInitialRotation() {
		if(rotateInitially) {
			if(randomRotation) {
				initialRotation = new Vector3(Random.Range(0, randomRotationRange.x), 
				                              Random.Range(0, randomRotationRange.y), 
				                              Random.Range(0, randomRotationRange.z));
			}
			this.transform.Rotate(initialRotation);
		}
	}
	
	void Awake() {
		// The casts fix each delegate type to match the arguments broadcast under that name, and
		// OnDestroy removes the same three with the same casts.
		Messenger.AddListener("GameStateChange", (Callback<GameManager.GameStateRecord>)OnGameStateChange);
		Messenger.AddListener("MaxHealth", (Callback<float>)OnMaxHealthChange);
		Messenger.AddListener("AudioStatus", (Callback<bool>)OnAudioStatus);
		// Seeds broadcastHealth from the default max before any MaxHealth message arrives.
		OnMaxHealthChange(maxHealth);
	}
	
	void OnDestroy() {
		Messenger.RemoveListener("GameStateChange", (Callback<GameManager.GameStateRecord>)OnGameStateChange);
		Messenger.RemoveListener("MaxHealth", (Callback<float>)OnMaxHealthChange);
		Messenger.RemoveListener("AudioStatus", (Callback<bool>)OnAudioStatus);
	}
	
	void Start () {
		countDown = transform.FindChild("CountDown");
		if(countDown != null) {
			countDown.gameObject.renderer.material.color = Color.black;
		}
		// Assumes an active game until a GameStateChange message says otherwise, so a new token
		// can be hit as soon as it activates.
		localGameState.gameState = GameManager.GameStates.GameActive;
		Messenger.Broadcast("RequestMaxHealth");
		Messenger.Broadcast("RequestAudioStatus");
		
		// Start runs after the spawner's Instantiate call returns, so this captures the scale
		// multiplier TokenCollectionManager applied, and it becomes the grow target.
		largeScale = gameObject.transform.localScale;
		
		if(randomLifespan) {
			// Replaces the lifespan the spawner assigned, for example any float from 20 to 40 with
			// the default range.
			lifespan = Random.Range(randomLifespanRange.x, randomLifespanRange.y);
		}
		HandleInitialRotation();
		
		ts = gameObject.GetComponent<TweenScale>();
		if(ts != null) {
			ts.to = largeScale;
			ts.from = smallScale;
			ts.enabled = true;
			ts.Play(true);
			ts.eventReceiver = gameObject;
			ts.callWhenFinished = "ToggleActivate";
		}
	}
	
	void Die() {
		SendMessageUpwards("KillChild", gameObject);
	}
	
	void Update () {
		HandleCountDown();
	}
	
	void HandleCountDown() {
		if(timedDeath && iAmActive) {
			lifespan -= Time.deltaTime;
			if(lifespan <= 0){
				// For a timed token ToggleActivate has already pointed this tween's finish at Die,
				// so reversing it shrinks the token over half a second and then removes it.
				ts.Play(false);	
			}
	
			if(countDown != null) {
				// Rounds up for display: lifespan 2.3 shows 3 and 0.4 shows 1.
				int tempNum = (int)lifespan+1;
				TextMesh tempText = (TextMesh)countDown.GetComponent(typeof(TextMesh));
				tempText.text = tempNum.ToString();
				// Keeps the countdown text upright even when the token was rotated at start.
				countDown.rotation = Quaternion.identity;
			}
		}
	}
	
	/// <summary>
	/// TokenCollectionManager reaches this through SendMessage and passes true in both of its
	/// calls, so those removals change no health or score.
	/// </summary>
	private void KillYourself(bool argForceDeath) {
		HandleDeath(argForceDeath);
	}
	
	private void HandleDeath(bool argForceDeath = false, string argObjectType = "None"){
		bool useAlternate = false;
		
		// The guard makes repeat hits or forced kills before destruction do nothing.
		if(!markedForDeath){
			markedForDeath = true;
			
			if(!argForceDeath) {
				// A bomb hit never lowers health or score, because negative values are clamped to
				// zero, and it uses the alternate effects.
				if(argObjectType == "PlayerHelper - Bombs") {
					if(broadcastHealth < 0) {
						broadcastHealth = 0;
					}
					if(score < 0) {
						score = 0;
					}
					useAlternate = true;
				}
				
				Messenger.Broadcast("HealthChange", broadcastHealth);
				Messenger.Broadcast("ScoreChange", score);
			}else{
				useAlternate = true;
			}
			
			SpawnDeathEffect(useAlternate);
			
			if(deathEvent != string.Empty) {
				SendMessageUpwards(deathEvent,
						gameObject.transform.position,
						SendMessageOptions.DontRequireReceiver);
			}
			
			Die();
		}
	}

	public void HandleTrigger(Collider other) {
		// Triggers count only while the game is active and the token has activated, unless
		// alwaysOn bypasses both checks.
		if(localGameState.gameState == GameManager.GameStates.GameActive || alwaysOn) {
			if(iAmActive || alwaysOn) {
				if(other.gameObject.tag == "Player" || other.gameObject.tag == "PlayerHelper - Bombs"){
					HandleDeath(false, other.gameObject.tag);
				}

				// HandleCollision goes to this object's components for every collider that passes
				// the checks, not only Player or bombs.
				SendMessage("HandleCollision", other.gameObject,
						SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// First called when the grow tween finishes. For timed tokens it rewires the same tween so
	/// that its next finish, the reverse played in HandleCountDown, calls Die after a 0.5 second
	/// shrink.
	/// </summary>
	void ToggleActivate() {
		iAmActive = !iAmActive;
		if(ts != null && timedDeath) {
			ts.callWhenFinished = "Die";
			ts.eventReceiver = gameObject;
			ts.duration = 0.5f;
		}
	}
	
}
