/*
 * Store entry for the distance multiplier. Its count, cap and coins all come from the PlayerStats
 * event rather than PlayerPrefs. Buying only sends RequestItemPurchase with the current price, and
 * the shown state changes when the next PlayerStats record arrives. Awake resolves the labels and
 * subscribes, Start asks for stats, and OnPlayerStats recomputes the quantity text, price, level
 * warning and buy button in that order.
 */
using UnityEngine;

public class StoreItemDistMultBehavior : MonoBehaviour {
	public int					defaultPrice			=	25;
	public string				itemUniqueName;					// unique name, used to save data, should not change.
	public int					itemPrice				=	25;
	public int					itemQuantity;					// how many item left
	public int 					itemMaxQuantity			=	100;
	public int 					totalItemsPurchased;			// how many items of this type were purchased so far

	public GameManager.StoreItemType itemType;
	
	public Transform			quantityLabel;
	public Transform			buyButtonLabel;
	public Transform			levelWarningLabel;
	public Transform 			buyButtonBackground;
	
	private UILabel				quantityLabelText;
	private UILabel				buyButtonLabelText;
	private UILabel				levelWarningLabelText;
	private UISlicedSprite		buyButtonBackgroundColor;
	
	public Color				enabledColor,
								disabledColor;
	
	public int					localCoins;
	private	GameManager.PlayerStatsRecord 	playerStats;

	// == Methods ==
	void SaveItemData() {
	}
	void LoadItemData() {
	}
	
	void UpdateBuyButton() {
		if (localCoins >= itemPrice && itemQuantity < itemMaxQuantity) {
			buyButtonBackgroundColor.color = enabledColor;
		} else {
			buyButtonBackgroundColor.color = disabledColor;
		}
	}
	
	// == Events ==
	public void BuyButtonClicked() {
		// Local coins and quantity are not changed here; they refresh from the next PlayerStats
		// record.
		if (itemQuantity < itemMaxQuantity && localCoins >= itemPrice) {
			GameManager.ItemPurchaseRequest ipr;
			ipr.item = GameManager.StoreItemType.DistanceMultiplier;
			ipr.itemPrice = itemPrice;
			Messenger.Broadcast<GameManager.ItemPurchaseRequest>("RequestItemPurchase", ipr);
		}

	}
	
	void SetItemQuantity() {
		quantityLabelText.text = "x" + itemQuantity.ToString();
	}

	void SetItemPrice(int argQuantity) {
		//increase price based on number of equipment purchased so far
		int realQty = ((argQuantity * 2) - 1);
		itemPrice = CalcItemPriceV2(realQty);

		buyButtonLabelText.text = itemPrice.ToString();
	}

	void SetLevelTooLowWarning() {
		//show level too low warning
		if (itemQuantity == itemMaxQuantity) {
			int levelThisLvl = (itemMaxQuantity * 2);
			levelWarningLabelText.text = "Reach [009900]Level " + levelThisLvl + "[-] to unlock";
		} else {
			//clear level too low warning
			levelWarningLabelText.text = string.Empty;
		}
	}

	// == Recursive Method ==
	int CalcItemPrice(int argQuantity) {
		int result = 0;
		if (argQuantity <= 1) {
			result = defaultPrice; //arg 1 = default price;
		} else {
			// Adds defaultPrice·n at each step, giving defaultPrice·n(n+1)/2; with 25, n = 3 gives
			// 25+50+75 = 150.
			result = CalcItemPrice(argQuantity - 1) + (defaultPrice * argQuantity);
		}

		return result;
	}

	// == Version Two Of Price Computing Method ==
	int CalcItemPriceV2(int argQuantity) {
		int result = 0;

		result = argQuantity * defaultPrice;

		return result;
	}

	// == Events ==
	void OnPlayerStats(GameManager.PlayerStatsRecord argStats)
	{
		playerStats = argStats;
		itemQuantity = playerStats.playerDistMult;
		// The cap grows with level: level 5 gives 5/2+1 = 3.
		itemMaxQuantity = (playerStats.playerLevel / 2) + 1;
		localCoins = playerStats.currentCoins;
		SetItemQuantity();
		SetItemPrice(itemQuantity);
		SetLevelTooLowWarning();
		UpdateBuyButton();
	}

	void Awake()
	{
		Messenger.AddListener<GameManager.PlayerStatsRecord>("PlayerStats", OnPlayerStats);
		quantityLabelText = quantityLabel.GetComponent<UILabel>();
		buyButtonLabelText = buyButtonLabel.GetComponent<UILabel>();
		levelWarningLabelText = levelWarningLabel.GetComponent<UILabel>();
		buyButtonBackgroundColor = buyButtonBackground.GetComponent<UISlicedSprite>();
	}

	void Start () {
		Messenger.Broadcast("RequestPlayerStats");
	}

	void PrintCosts() {
		// Runs SetItemPrice for quantities 1 to 49, leaving itemPrice and the label at the price
		// for 49.
		for (int i = 1; i < 50; i++) {
			SetItemPrice(i);
		}
	}
}
