using UnityEngine;

public class GooglePlayPanelBehavior : MonoBehaviour {
	public UILabel bannerText;
	public UISlicedSprite bannerBack;
	
	void Awake() {
		// Banner shows only while a donation is owned; alpha 1 shows it, 0 hides it.
		Messenger.AddListener <bool> ("DonationPurchaseChange", OnDonationPurchaseChange);	
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnActivate() {
		Debug.Log("Play Store Activate!");
	}
	
	// This must be called when the panel leaves the view...
	void OnDestroy() {
		// Billing is stopped whenever this panel is destroyed, so purchases are only possible
		// while it exists.
		AndroidPurchases.StopInAppBilling();	
	}
	
	void OnDonationPurchaseChange(bool argValue) {
		if (argValue) {
			bannerText.alpha = 1f;
			bannerBack.alpha = 1f;
		}
		else {
			bannerText.alpha = 0f;
			bannerBack.alpha = 0f;
		}		
	}
	
	void OnDonate99() {
		// Start Billing processing...
		AndroidPurchases.PurchaseItem("donation.99");
	}
	void OnDonate200() {
		// Start Billing processing...
		AndroidPurchases.PurchaseItem("donation.2.00");
	}
	void OnDonate500() {
		// Start Billing processing...
		AndroidPurchases.PurchaseItem("donation.5.00");
	}
	void OnDonate1000() {
		// Start Billing processing...
		AndroidPurchases.PurchaseItem("donation.10.00");
	}
	void OnRate() {
		// Communicate to monitor rating and send the player to the store page
		Messenger.Broadcast <GameManager.PlayerRatedGame, int> ("PlayerRatedGame", GameManager.PlayerRatedGame.Yes, 0);
		Application.OpenURL("market://details?id=com.TelroMex.BouncingBombs");
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}
}
