/*
 * Drives store entries for purchasable items and for backgrounds. Each component keeps one item's
 * quantity, purchase count and equipped flag in PlayerPrefs under keys prefixed by itemUniqueName,
 * and mirrors them onto NGUI labels and button sprites. Components talk only through Messenger
 * events. Buying spends localCoins and broadcasts TotalScoreChange. Equipping broadcasts a record
 * that every listening entry of the same class receives, so the matching type equips and the rest
 * unequip, and quantity changes are broadcast and fed back into OnItemQuantityChange. Awake must
 * resolve the UI components before LoadItemData runs, and coins and stats arrive only through
 * ScoreInfoRecord and PlayerStats events.
 */
using UnityEngine;

/// <summary>
/// Store entry for a GameManager.StoreItemType item; when one entry is equipped, entries of every
/// other type unequip through the EquippedItem event.
/// </summary>
public class StoreItemBehavior : MonoBehaviour {
	/// <summary>
	/// Copied into itemPrice by every LoadItemData, so an itemPrice set in the inspector is
	/// overwritten at load.
	/// </summary>
	public int					defaultPrice			=	50;
	public string				itemUniqueName;					// unique name, used to save data, should not change.
	public int					itemPrice				=	50;
	public bool					itemIsEquipped;					// whether equipped or not
	public int					itemQuantity;					// how many item left
	/// <summary>
	/// Inclusive upper bound for SetQuantity; buying stops once itemQuantity reaches it.
	/// </summary>
	public int 					itemMaxQuantity			=	100;
	public int 					totalItemsPurchased;			// how many items of this type were purchased so far
	/// <summary>
	/// Copied into ItemRecord and shown in the cooldown label by Init.
	/// </summary>
	public float				itemCooldown			=	10.0f;

	public GameManager.StoreItemType itemType;

	public Transform			equipButtonLabel;
	public Transform			equipButtonBackground;
	public Transform			quantityLabel;
	public Transform			buyButtonLabel;
	public Transform			coolDownLabel;
	public Transform			buyButtonBackground;

	private UILabel				equipButtonLabelText;
	private UILabel				quantityLabelText;
	private UILabel				buyButtonLabelText;
	private UILabel 			coolDownLabelText;
	private UISlicedSprite		equipButtonBackgroundColor;
	private UISlicedSprite		buyButtonBackgroundColor;

	public Color				enabledColor,
								unequippedColor,
								disabledColor;

	/// <summary>
	/// Cached coin balance, overwritten on each ScoreInfoRecord event and reduced locally on
	/// purchase so the buy button can recolor before the next event.
	/// </summary>
	public int					localCoins;

	// used to send player changed equipment event, change deko char, etc
	public struct ItemRecord {
		public int				defaultPrice;
		public string			itemUniqueName;
		public int				itemPrice;
		public bool				itemIsEquipped;
		public int				itemQuantity;
		public int				itemMaxQuantity;
		public int 				totalItemsPurchased;
		public float			itemCooldown;

		public GameManager.StoreItemType itemType;
	};

	// == Methods ==
	ItemRecord GenerateItemRecord(GameManager.StoreItemType argType) {
		// Snapshot of the current fields; only itemType comes from the argument, so callers can
		// send this item's state under another type such as None.
		ItemRecord	iR = new ItemRecord();
		iR.defaultPrice = defaultPrice;
		iR.itemUniqueName = itemUniqueName;
		iR.itemPrice = itemPrice;
		iR.itemIsEquipped = itemIsEquipped;
		iR.itemQuantity = itemQuantity;
		iR.itemMaxQuantity = itemMaxQuantity;
		iR.totalItemsPurchased = totalItemsPurchased;
		iR.itemCooldown = itemCooldown;
		iR.itemType = argType;
		return iR;
	}
	void SaveItemData() {
		// Keys are itemUniqueName plus the field name, so two entries sharing a unique name
		// overwrite each other's data; the price is not stored.
		PlayerPrefs.SetInt(itemUniqueName + "itemQuantity", itemQuantity);
		PlayerPrefs.SetInt(itemUniqueName + "totalItemsPurchased", totalItemsPurchased);
		// Stored as 0 or 1 because PlayerPrefs has no bool setter.
		PlayerPrefs.SetInt(itemUniqueName + "itemIsEquipped", System.Convert.ToInt32(itemIsEquipped));
		PlayerPrefs.Save();
	}
	void LoadItemData() {
		// use default price so prefs won't update itemPrice
		itemPrice = defaultPrice;
		// Missing keys fall back to zero quantity, zero purchases and unequipped.
		itemQuantity = PlayerPrefs.GetInt(itemUniqueName + "itemQuantity", 0);
		totalItemsPurchased = PlayerPrefs.GetInt(itemUniqueName + "totalItemsPurchased", 0);
		itemIsEquipped = System.Convert.ToBoolean(PlayerPrefs.GetInt(itemUniqueName + "itemIsEquipped", System.Convert.ToInt32(false)));
		// SetEquipped repaints the equip button and returns its argument unchanged, so the
		// broadcast fires exactly when the loaded flag is true.
		if (SetEquipped(itemIsEquipped)) {
			//only send message if item is equipped.
			Messenger.Broadcast("EquippedItem", GenerateItemRecord(itemType));
		}
		// The absolute set checks 0..itemMaxQuantity and broadcasts ItemQuantityChange, which is
		// what writes the quantity label; a stored value outside that range stays in itemQuantity
		// and no label update is sent.
		SetQuantity(itemQuantity, true);//absolute value

		buyButtonLabelText.text = itemPrice.ToString();
	}

	/// <summary>
	/// Deletes the saved keys and reloads, so the item falls back to the GetInt defaults used in
	/// LoadItemData.
	/// </summary>
	void ResetItemData() {
		PlayerPrefs.DeleteKey(itemUniqueName + "itemPrice");
		PlayerPrefs.DeleteKey(itemUniqueName + "itemQuantity");
		PlayerPrefs.DeleteKey(itemUniqueName + "totalItemsPurchased");
		PlayerPrefs.DeleteKey(itemUniqueName + "itemIsEquipped");
		LoadItemData();
	}

	/// <summary>
	/// Sets (argAbsolute) or adds to itemQuantity only when the result stays within
	/// 0..itemMaxQuantity inclusive. With quantity 98 and max 100, +2 succeeds, while +3 returns
	/// false and changes nothing. On success it broadcasts the new total as an absolute value.
	/// </summary>
	public bool SetQuantity(int argValue, bool argAbsolute) {
		bool	success = true;
		if (argAbsolute) {
			if (argValue > itemMaxQuantity || argValue < 0) {
				success = false;
			} else {
				itemQuantity = argValue;
			}
		} else {
			if ((itemQuantity + argValue) > itemMaxQuantity || (itemQuantity + argValue) < 0) {
				success = false;
			} else {
				itemQuantity += argValue;
			}
		}

		if (success) {
			// This component's own OnItemQuantityChange is registered for this event in Awake. An
			// equal absolute value leaves the count alone there but rewrites the label and saves,
			// while other entries of the same type take the value only if it is lower.
			Messenger.Broadcast("ItemQuantityChange", itemType, itemQuantity, true);
		}

		return success;
	}

	void UpdateBuyButton() {
		// Enabled only when the cached coins cover the price and there is room below the cap; this
		// only recolors the sprite.
		if (localCoins >= itemPrice && itemQuantity < itemMaxQuantity) {
			buyButtonBackgroundColor.color = enabledColor;
		} else {
			buyButtonBackgroundColor.color = disabledColor;
		}
	}

	// == Events ==
	public void BuyButtonClicked() {
		if (itemQuantity < itemMaxQuantity && localCoins >= itemPrice) {
			localCoins -= itemPrice;
			// Sends the amount spent as a positive price, not the new balance.
			Messenger.Broadcast("TotalScoreChange", itemPrice);
			itemQuantity++;
			totalItemsPurchased++;
			// Saved before SetQuantity. The absolute set with the already incremented value passes
			// its range check because the guard above kept it at or below the cap, e.g. 4 becomes
			// 5 and SetQuantity(5, true) succeeds, and its broadcast refreshes the label.
			SaveItemData();
			SetQuantity(itemQuantity, true);
			UpdateBuyButton();
		}
	}

	public void EquipButtonClicked() {
		// Toggles the flag. Unequipping broadcasts a record typed None, so every listening entry
		// whose type differs from None unequips, this one included.
		itemIsEquipped = SetEquipped(!itemIsEquipped);
		if (itemIsEquipped) {
			// Equipping also reaches this component's own OnEquippedItem, which re-equips it and
			// saves, while entries of other types unequip.
			Messenger.Broadcast("EquippedItem", GenerateItemRecord(itemType));
		} else {
			Messenger.Broadcast("EquippedItem", GenerateItemRecord(GameManager.StoreItemType.None));
		}
		SaveItemData();
	}

	/// <summary>
	/// Only repaints the equip button; it keeps no state and always returns argEquipped, so callers
	/// assign the result to itemIsEquipped themselves.
	/// </summary>
	public bool SetEquipped(bool argEquipped) {
		bool	equipped = true; // returns if the calling object is on or off
		if (argEquipped) {
			equipButtonBackgroundColor.color = enabledColor;
			equipButtonLabelText.text = "Equipped";
			equipped = true;
		} else {
			equipButtonBackgroundColor.color = unequippedColor;
			equipButtonLabelText.text = "- Equip -";
			equipped = false;
		}
		return equipped;
	}

	// == Loading Level ==
	void ReInit() {
		Init();
	}

	// == Init ==
	void Awake() {
		// actions after choosing something in a menu
		Messenger.AddListener<ItemRecord>("EquippedItem", OnEquippedItem);

		// occurs every time in game score calculated
			Messenger.AddListener<GameManager.ScoreInfoRecord>("ScoreInfoRecord", OnScoreInfoRecord);

		// equip item
		Messenger.AddListener("RequestUseEquipment", OnRequestUseEquipment);

		Messenger.AddListener<GameManager.StoreItemType, int, bool>("ItemQuantityChange", OnItemQuantityChange);
		Messenger.AddListener("ResetGameStats", OnResetGameStats);

		Messenger.AddListener("RequestEquippedItem", OnRequestEquippedItem);

		// These lookups must come before LoadItemData, which writes to the equip and buy labels
		// and the equip sprite.
		equipButtonLabelText = equipButtonLabel.GetComponent<UILabel>();
		equipButtonBackgroundColor = equipButtonBackground.GetComponent<UISlicedSprite>();
		quantityLabelText = quantityLabel.GetComponent<UILabel>();
		buyButtonLabelText = buyButtonLabel.GetComponent<UILabel>();
		buyButtonBackgroundColor = buyButtonBackground.GetComponent<UISlicedSprite>();
		coolDownLabelText = coolDownLabel.GetComponent<UILabel>();
		// LoadItemData runs here and again from Start through Init, so data is loaded twice and
		// the equipped broadcast can be sent twice.
		LoadItemData();
	}

	void Init() {
		LoadItemData();
		// Start runs after every Awake in the scene, so this repeated quantity broadcast reaches
		// listeners registered there.
		SetQuantity(itemQuantity, true);
		SetEquipped(itemIsEquipped);
		coolDownLabelText.text = "Cool Down: " + itemCooldown.ToString() + "s";

		// Coins reach this component only through OnScoreInfoRecord.
		Messenger.Broadcast("RequestHighScores");
	}

	// Use this for initialization
	void Start () {
		Init();
	}

	/// <summary>
	/// Reloads saved data and the UI after each scene load.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		ReInit();
	}

	void OnResetGameStats()
	{
		ResetItemData();
	}

	void OnRequestEquippedItem()
	{
		if (itemIsEquipped) {
			Messenger.Broadcast("EquippedItem", GenerateItemRecord(itemType));
		}
	}

	/// <summary>
	/// Only entries of the matching type react. An absolute value only lowers the count: with
	/// quantity 5, 3 is taken but 7 is ignored. A relative change is taken only if the sum stays at
	/// or above 0 and strictly below itemMaxQuantity, so with max 100 and quantity 98 a +2 is
	/// ignored. The label and save happen either way.
	/// </summary>
	void OnItemQuantityChange(GameManager.StoreItemType argType, int argQuantity, bool argAbsolute)
	{
		if (itemType == argType) {
			if (argAbsolute) {
				if (argQuantity < itemQuantity && argQuantity >= 0) {
					//only decrease quantity
					itemQuantity = argQuantity;
				}
				
			} else {
				if (((itemQuantity + argQuantity) < itemMaxQuantity) && ((itemQuantity + argQuantity) >= 0)) {
					//only increase quantity
					itemQuantity += argQuantity;
				}
			}

			// Shown as current/max, e.g. 5/100.
			quantityLabelText.text = itemQuantity.ToString() + "/" + itemMaxQuantity.ToString();
			SaveItemData();
		}
	}

	void OnRequestUseEquipment()
	{
		// Used only when equipped and in stock; the count is not decremented here.
		if (itemIsEquipped && itemQuantity > 0) {
			Messenger.Broadcast("UseEquipment", itemType);
		}
	}
	
	/// <summary>
	/// Every entry receives every EquippedItem record: the matching type equips, all others
	/// unequip, and each saves its flag.
	/// </summary>
	void OnEquippedItem(ItemRecord argItem) {
		// check to see if the store entry being modified is the same type of the item received
		if (argItem.itemType == itemType) {
			itemIsEquipped = SetEquipped(true);
		} else {
			itemIsEquipped = SetEquipped(false);
		}

		SaveItemData();
	}

	void OnScoreInfoRecord(GameManager.ScoreInfoRecord argSir) {
		localCoins = argSir.coinsOnHand;
		UpdateBuyButton();
	}

	// == Per Frame ==
	void Update () {
	
	}
}
/// <summary>
/// Store entry for a background material. It adds a level requirement for buying and a preview
/// state for backgrounds not yet owned, and uses its own event names, so it never exchanges
/// messages with item entries.
/// </summary>
public class StoreItemBehaviorBackground : MonoBehaviour {
	public int					defaultPrice			=	50;
	public string				itemUniqueName;					// unique name, used to save data, should not change.
	public int					itemPrice				=	50;
	public bool					itemIsEquipped;					// whether equipped or not
	public int					itemQuantity;					// how many item left
	public int 					itemMaxQuantity			=	100;
	public int 					totalItemsPurchased;			// how many items of this type were purchased so far
	/// <summary>
	/// Compared with playerStats.playerLevel when buying and shown in the quantity label while
	/// unowned.
	/// </summary>
	public int					itemRequiredLevel		=	1;		// the level the player needs to reach to unlock item

	public BackgroundType		itemType;

	public Transform			equipButtonLabel;
	public Transform			equipButtonBackground;
	public Transform			quantityLabel;
	public Transform			buyButtonLabel;
	public Transform			buyButtonBackground;

	private UILabel				equipButtonLabelText;
	private UILabel				quantityLabelText;
	private UILabel				buyButtonLabelText;
	private UISlicedSprite		equipButtonBackgroundColor;
	private UISlicedSprite		buyButtonBackgroundColor;

	public Color				enabledColor,
								unequippedColor,
								disabledColor;

	public int					localCoins;
	/// <summary>
	/// Last record from the PlayerStats event; it holds default values until that event arrives.
	/// </summary>
	private GameManager.PlayerStatsRecord	playerStats;

	public enum BackgroundType {
		BackMaterialPaper,
		BackMaterialPaper2,
		BackMaterialStucco,
		BackMaterialWater,
		BackMaterialBrick,
		BackMaterialCircleStain,
		BackMaterialLegal,
		BackMaterialMusic,
		BackMaterialRunnyStain
	};

	// used to send player changed equipment event, change deko char, etc
	public struct ItemRecord {
		public int				defaultPrice;
		public string			itemUniqueName;
		public int				itemPrice;
		public bool				itemIsEquipped;
		public int				itemQuantity;
		public int				itemMaxQuantity;
		public int 				totalItemsPurchased;
		public int				itemRequiredLevel;

		public BackgroundType	itemType;
	};
	
	// == Methods ==
	ItemRecord GenerateItemRecord(BackgroundType argType) {
		ItemRecord	iR = new ItemRecord();
		iR.defaultPrice = defaultPrice;
		iR.itemUniqueName = itemUniqueName;
		iR.itemPrice = itemPrice;
		iR.itemIsEquipped = itemIsEquipped;
		iR.itemQuantity = itemQuantity;
		iR.itemMaxQuantity = itemMaxQuantity;
		iR.totalItemsPurchased = totalItemsPurchased;
		iR.itemRequiredLevel = itemRequiredLevel;
		iR.itemType = argType;
		return iR;
	}
	void SaveItemData() {
		PlayerPrefs.SetInt(itemUniqueName + "itemQuantity", itemQuantity);
		PlayerPrefs.SetInt(itemUniqueName + "totalItemsPurchased", totalItemsPurchased);
		PlayerPrefs.SetInt(itemUniqueName + "itemIsEquipped", System.Convert.ToInt32(itemIsEquipped));
		PlayerPrefs.Save();
	}
	void LoadItemData() {
		// use default price so prefs won't update itemPrice
		itemPrice = defaultPrice;
		// Unlike the item class, missing keys fall back to the current field values, which lets
		// ResetItemData seed defaults before reloading.
		itemQuantity = PlayerPrefs.GetInt(itemUniqueName + "itemQuantity", itemQuantity);
		totalItemsPurchased = PlayerPrefs.GetInt(itemUniqueName + "totalItemsPurchased", totalItemsPurchased);
		itemIsEquipped = System.Convert.ToBoolean(PlayerPrefs.GetInt(itemUniqueName + "itemIsEquipped", System.Convert.ToInt32(itemIsEquipped)));
		// SetEquipped returns false when the quantity is 0, so an unowned background never
		// broadcasts here, even if the saved flag says equipped.
		if (SetEquipped(itemIsEquipped)) {
			//only send message if item is equipped.
			Messenger.Broadcast("EquippedBackground", GenerateItemRecord(itemType));
		}
		SetQuantity(itemQuantity, true);//absolute value
		
		buyButtonLabelText.text = itemPrice.ToString();
	}

	void ResetItemData() {
		Debug.Log("Resetting Backgound (" + itemUniqueName + ")");
		PlayerPrefs.DeleteKey(itemUniqueName + "itemQuantity");
		PlayerPrefs.DeleteKey(itemUniqueName + "totalItemsPurchased");
		PlayerPrefs.DeleteKey(itemUniqueName + "itemIsEquipped");
		// After the keys are deleted, LoadItemData keeps these values. The paper background comes
		// back owned, equipped and broadcast, so owned entries of other types unequip. Every other
		// background comes back unowned.
		if (itemType == BackgroundType.BackMaterialPaper) {
			itemQuantity = 1;		//default background
			itemIsEquipped = true;	//default background
			totalItemsPurchased = 1;//default background
		} else {
			itemQuantity = 0;
			itemIsEquipped = false;
			totalItemsPurchased = 0;
		}
		LoadItemData();
	}

	public bool SetQuantity(int argValue, bool argAbsolute) {
		bool	success = true;
		if (argAbsolute) {
			if (argValue > itemMaxQuantity || argValue < 0) {
				success = false;
			} else {
				itemQuantity = argValue;
			}
		} else {
			if ((itemQuantity + argValue) > itemMaxQuantity || (itemQuantity + argValue) < 0) {
				success = false;
			} else {
				itemQuantity += argValue;
			}
		}
		
		if (success) {
			Messenger.Broadcast("ItemQuantityChangeBackground", itemType, itemQuantity, true);
		}
		
		return success;
	}

	void UpdateBuyButton() {
		// Adds a level check to the item rules: at level 3 with itemRequiredLevel 5, the button
		// stays disabled whatever the coins.
		if (localCoins >= itemPrice && 
		    itemQuantity < itemMaxQuantity &&
		    playerStats.playerLevel >= itemRequiredLevel
		) {
			buyButtonBackgroundColor.color = enabledColor;
		} else {
			buyButtonBackgroundColor.color = disabledColor;
		}
	}
	
	// == Events ==
	public void BuyButtonClicked() {
		//only allow player to buy background if level has been reached
		if (itemQuantity < itemMaxQuantity &&
		    localCoins >= itemPrice &&
		    playerStats.playerLevel >= itemRequiredLevel
		    ) {
			localCoins -= itemPrice;
			Messenger.Broadcast("TotalScoreChange", itemPrice);
			itemQuantity++;
			totalItemsPurchased++;
			SaveItemData();
			SetQuantity(itemQuantity, true);
			UpdateBuyButton();
		}
	}
	
	/// <summary>
	/// When owned, the button toggles, and unequipping broadcasts a paper-typed record, so the
	/// paper entry equips if owned and the rest unequip. When unowned, it broadcasts its own type
	/// as a preview. Its own OnEquippedItem then gets false from SetEquipped and shows Preview, and
	/// other entries keep their state because the record's quantity is 0.
	/// </summary>
	public void EquipButtonClicked() {
		// only equip if any item has been purchased, otherwise show preview
		if (itemQuantity > 0) {
			itemIsEquipped = SetEquipped(!itemIsEquipped);
			if (itemIsEquipped) {
				Messenger.Broadcast("EquippedBackground", GenerateItemRecord(itemType));
			} else {
				Messenger.Broadcast("EquippedBackground", GenerateItemRecord(BackgroundType.BackMaterialPaper));
			}
			
			SaveItemData();
		} else {
			Messenger.Broadcast("EquippedBackground", GenerateItemRecord(itemType));
		}
	}
	
	/// <summary>
	/// Asking to equip an unowned background yields false and a Preview label; callers store the
	/// return value in itemIsEquipped.
	/// </summary>
	public bool SetEquipped(bool argEquipped) {

		bool	equipped = true; // returns if the calling object is on or off
		if (argEquipped) {
			//first check to see if any item was purchased, otherwise only preview
			if (itemQuantity <= 0) {
				equipped = false;
				equipButtonBackgroundColor.color = unequippedColor;
				equipButtonLabelText.text = "- Preview -";
			} else {
				equipButtonBackgroundColor.color = enabledColor;
				equipButtonLabelText.text = "Equipped";
				equipped = true;
			}
		} else {
			if (itemQuantity <= 0) {
				equipButtonLabelText.text = "- Preview -";
			} else {
				equipButtonLabelText.text = "- Equip -";
			}
			equipButtonBackgroundColor.color = unequippedColor;
			equipped = false;
		}
		return equipped;
	}
	
	// == Loading Level ==
	void ReInit() {
		Init();
	}
	
	// == Init ==
	void Awake() {
		// actions after choosing something in a menu
		Messenger.AddListener<ItemRecord>("EquippedBackground", OnEquippedItem);
		
		// occurs every time in game score calculated
		Messenger.AddListener<GameManager.ScoreInfoRecord>("ScoreInfoRecord", OnScoreInfoRecord);
		
		Messenger.AddListener<BackgroundType, int, bool>("ItemQuantityChangeBackground", OnItemQuantityChange);
		Messenger.AddListener("RequestEquippedItemBackground", OnRequestEquippedItem);
		Messenger.AddListener<GameManager.PlayerStatsRecord>("PlayerStats", OnPlayerStats);
		Messenger.AddListener("ResetGameStats", OnResetGameStats);
		
		// These must come before LoadItemData, which writes to these labels and sprites.
		equipButtonLabelText = equipButtonLabel.GetComponent<UILabel>();
		equipButtonBackgroundColor = equipButtonBackground.GetComponent<UISlicedSprite>();
		quantityLabelText = quantityLabel.GetComponent<UILabel>();
		buyButtonLabelText = buyButtonLabel.GetComponent<UILabel>();
		buyButtonBackgroundColor = buyButtonBackground.GetComponent<UISlicedSprite>();
		LoadItemData();
	}
	
	void Init() {
		LoadItemData();
		SetQuantity(itemQuantity, true);
		SetEquipped(itemIsEquipped);
		
		Messenger.Broadcast("RequestHighScores");
		// Requested so that playerStats, and with it the level gate, fill in through
		// OnPlayerStats.
		Messenger.Broadcast("RequestPlayerStats");
	}
	
	// Use this for initialization
	void Start () {
		Init();
	}
	
	void OnLevelWasLoaded(int level)
	{
		ReInit();
	}
	
	/// <summary>
	/// Re-applies the equip button look from the stored flag, without broadcasting or saving.
	/// </summary>
	void OnActive()
	{
		SetEquipped(itemIsEquipped);
	}
	
	void OnResetGameStats()
	{
		ResetItemData();
	}
	
	void OnRequestEquippedItem()
	{
		if (itemIsEquipped) {
			Messenger.Broadcast("EquippedBackground", GenerateItemRecord(itemType));
		}
	}
	
	void OnItemQuantityChange(BackgroundType argType, int argQuantity, bool argAbsolute)
	{
		if (itemType == argType) {
			if (argAbsolute) {
				if (argQuantity < itemQuantity && argQuantity >= 0) {
					//only decrease quantity
					itemQuantity = argQuantity;
				}
				
			} else {
				if (((itemQuantity + argQuantity) < itemMaxQuantity) && ((itemQuantity + argQuantity) >= 0)) {
					//only increase quantity
					itemQuantity += argQuantity;
				}
			}
			
			// Instead of a count, the label shows NGUI color-tagged text: Purchased when owned, or
			// the required level when not.
			if (itemQuantity > 0) {
				quantityLabelText.text = "[ffff00]Purchased[-]";
			} else {
				quantityLabelText.text = "[00ff00]level " + itemRequiredLevel.ToString() + "[-]";
			}
			
			SaveItemData();
		}
	}
	
	/// <summary>
	/// The matching type equips if owned; a record from an unowned background, which is a preview,
	/// leaves the others as they are.
	/// </summary>
	void OnEquippedItem(ItemRecord argItem) {
		// check to see if the store entry being modified is the same type of the item received
		if (argItem.itemType == itemType) {
			itemIsEquipped = SetEquipped(true);
		} else {
			//prevent unequipping itself from actually unequipping if it hasn't
			//been purchased
			if (argItem.itemQuantity > 0) {
				itemIsEquipped = SetEquipped(false);
			}
		}
		
		SaveItemData();
	}
	
	void OnScoreInfoRecord(GameManager.ScoreInfoRecord argSir) {
		localCoins = argSir.coinsOnHand;
		UpdateBuyButton();
	}
	
	void OnPlayerStats(GameManager.PlayerStatsRecord argStats) {
		playerStats = argStats;
		UpdateBuyButton();
	}
	
	// == Per Frame ==
	void Update () {
		
	}
}
