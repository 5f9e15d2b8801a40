/*
 * Fills a debug label with the game and menu state, device model and OS, and screen sizes, then
 * one line per grandchild of the UI camera showing its name, local position and any menu state it
 * handles. It refreshes once at Start and then every 10 seconds while debug status is on.
 */
using UnityEngine;

public class DebugPanelBehavior : MonoBehaviour {
	public GameObject deviceInfo;
	public GameObject UICamera;
	public bool localDebugStatus;
	private UILabel deviceInfoLabel;
	private float updateDelay = 0f;

	//Prints Debug system stats
	void SystemStats(){
		if(deviceInfoLabel != null){
			deviceInfoLabel.text = "Game Mode: " + 
									GameManager.GameState.gameState + " / " +
									GameManager.GameState.menuState + "\n" + 
									"Device Model: " + SystemInfo.deviceModel + "\n" +
									"Device OS:    " + SystemInfo.operatingSystem + "\n" +
									"Screen Res:   " + Screen.currentResolution.width + 
									" x " + Screen.currentResolution.height + "\n" +
									"Screen Dim:   " + Screen.width + " x " + Screen.height;
			// Two levels are walked: the layers under the camera, and their direct children.
			foreach(Transform trMenuLayer in UICamera.transform){
				foreach(Transform trOnly in trMenuLayer.transform){
					UIHandleGameStateChange tempUIGSC = trOnly.GetComponent<UIHandleGameStateChange>();
					// [00ff00] and [-] are label colour tags, so lines for active objects show in
					// green.
					if(trOnly.gameObject.activeInHierarchy){deviceInfoLabel.text += "[00ff00]";}
					deviceInfoLabel.text += "\n" + trOnly.gameObject.name + ":  / " + trOnly.localPosition;
					if(tempUIGSC != null){deviceInfoLabel.text += " / " + tempUIGSC.state.menuState;}
					if(trOnly.gameObject.activeInHierarchy){deviceInfoLabel.text += "[-]";}
				}
			}
		}
	}
	
	void Awake(){
		Messenger.AddListener<bool>("DebugStatus", new Callback<bool>(OnDebugStatus));
	}

	// Use this for initialization
	void Start () {
		if(deviceInfo != null){
			deviceInfoLabel = deviceInfo.GetComponent<UILabel>();
		}
		SystemStats();
	}
	
	void OnDebugStatus(bool argStatus){
		localDebugStatus = argStatus;
	}
	
	// Update is called once per frame
	void Update () {
		if(localDebugStatus){
			updateDelay -= Time.deltaTime;
			// updateDelay starts at 0, so the first refresh after debug is switched on happens at
			// once.
			if(updateDelay < 0){
				updateDelay = 10f;
				SystemStats();
			}
		}
	}
}
