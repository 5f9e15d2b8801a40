/*
 * Stops the donate button's scale animation once a donation purchase is reported and runs it
 * otherwise. Start asks for the current purchase status so the button reflects it right away.
 */
using UnityEngine;

public class DonateButtonBehavior : MonoBehaviour {
	
	void Awake(){
		Messenger.AddListener<bool>("DonationPurchaseChange", 
                                    new Callback<bool>(OnDonationPurchaseChange));
	}
	
	// Use this for initialization
	void Start () {
		NGUITools.SetActive(gameObject, true);
		Messenger.Broadcast("RequestDonationPurchased");
	}
	
	void OnDonationPurchaseChange(bool argValue){
		TweenScale tempTS = gameObject.GetComponent<TweenScale>();
		if(tempTS != null){
			if(argValue){
				tempTS.enabled = false;
			} else {
				tempTS.enabled = true;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
