/*
 * Positions the bottom button group by donation status: Awake subscribes to the purchase-state
 * message and Start asks for the current state, so the listener is in place before the request
 * goes out.
 */
using UnityEngine;

public class MainMenuAdButtonsLayoutBehavior : MonoBehaviour
{
	public GameObject bottomButtons;
	
	Vector3 bottomButtonPosWithAds = new Vector3(0,-102,0);
	Vector3 bottomButtonPosWithoutAds = new Vector3(0,-160,0);
		
	void Awake()
	{
		Messenger.AddListener<bool>("DonationPurchaseChange", OnDonationPurchaseChange);
	}
	
	// Use this for initialization
	void Start () 
	{
		Messenger.Broadcast("RequestDonationPurchased");
	}
	
	void OnDonationPurchaseChange(bool argPurchased)
	{
		// A purchase drops the buttons to y -160; otherwise they stay at -102.
		if(argPurchased)
		{
			bottomButtons.transform.localPosition = bottomButtonPosWithoutAds;
		}
		else
		{
			bottomButtons.transform.localPosition = bottomButtonPosWithAds;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
