/*
 * Shows or hides a bottom-centred banner ad on handheld devices in response to game state and
 * donation broadcasts. Ads appear only on the main menu, pause and game-over screens, and once a
 * donation purchase is reported ads are stopped and kept hidden.
 */
using UnityEngine;

public class ControlAdBehavior : MonoBehaviour {
	private bool localDonationPurchased;
	private int smallScreenWidth = 750;
	// Use this for initialization

	void Awake(){
		Messenger.AddListener<GameManager.GameStateRecord>("GameStateChange",
		                                               new Callback<GameManager.GameStateRecord>(OnGameStateChange));
		Messenger.AddListener<bool>("DonationPurchaseChange",
		                            new Callback<bool>(OnDonationPurchaseChange));
	}
	void Start () {
		if(SystemInfo.deviceType == DeviceType.Handheld){
			AdMobUnityPlugin.SetBanner("BANNER");
			// Screens 750 pixels wide or narrower get the smart banner, wider ones the IAB banner.
			if(Screen.width <= smallScreenWidth){
				AdMobUnityPlugin.SetBanner("SMART_BANNER");
			} else {
				AdMobUnityPlugin.SetBanner("IAB_BANNER");
			}
			// The banner starts hidden until a menu state calls for it.
			AdMobUnityPlugin.HideAds();
			AdMobUnityPlugin.SetPosition("middle", "bottom");
		}
	}
	
	void OnDonationPurchaseChange(bool argValue){
		localDonationPurchased = argValue;
		if(SystemInfo.deviceType == DeviceType.Handheld && localDonationPurchased){
			AdMobUnityPlugin.StopAds();
			AdMobUnityPlugin.HideAds();
		}
	}
	
	void OnGameStateChange(GameManager.GameStateRecord argState){
		if(SystemInfo.deviceType == DeviceType.Handheld){
			// The donation flag is checked before any menu state, so after a purchase every later
			// state change keeps ads hidden.
			if(localDonationPurchased){
				AdMobUnityPlugin.HideAds();
			} else if(argState.menuState == GameManager.MenuStates.MainMenu ||
			    argState.menuState == GameManager.MenuStates.GamePaused ||
			    argState.menuState == GameManager.MenuStates.GameOver){
				AdMobUnityPlugin.ShowAds();
			} else {
				AdMobUnityPlugin.HideAds();
			}
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}
