/*
 * Shows or hides a menu panel according to the menu state in each GameStateChange record, sliding
 * it in and out with its position tween.
 */
using UnityEngine;

public class UIHandleGameStateChange : MonoBehaviour
{
	public bool onScreen;
	
	public int levelNumber;
	public GameManager.MenuStates[] activeStates;
	
	private TweenPosition tp;
	
	public GameManager.GameStateRecord state;
	
	void Awake() {
		Messenger.AddListener("GameStateChange", (Callback<GameManager.GameStateRecord>)OnStateChange);
	}
	
	void Init() {
		tp = gameObject.GetComponent<TweenPosition>();
	}
	
	void ReInit() {
		Init();
	}
	
	void Start () {
		Init();
	}
	
	void OnLevelWasLoaded(int level) {
		levelNumber = level;
		ReInit();
		Messenger.Broadcast("RequestGameState");
	}
	
	void OnTweenComplete() {
		if(!onScreen) {
			NGUITools.SetActive(gameObject, false);
		}else{
			// Child components such as UITweenGameScore get OnActive once the panel has finished
			// arriving.
			gameObject.BroadcastMessage("OnActive", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnStateChange(GameManager.GameStateRecord argState) {
		// The panel counts as on screen only when the menu state matches an entry in activeStates,
		// so an empty array keeps it hidden.
		onScreen = false;
		
		state = argState;
		
		foreach(GameManager.MenuStates ms in activeStates) {
			if(state.menuState == ms) {
				onScreen = true;
			}
		}
		
		if(onScreen) {
			// Activated before the tween plays forward so the slide-in can be seen; hiding plays
			// the tween in reverse, and OnTweenComplete deactivates the panel afterwards.
			NGUITools.SetActive(gameObject, true);
		}
		
		if(tp != null) {
			tp.Play(onScreen);
		}
	}
	
	void Update () {
	
	}
}
