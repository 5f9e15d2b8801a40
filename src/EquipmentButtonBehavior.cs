//Event driven based on a countdown
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Button that shows the equipped item's icon and quantity and runs a cooldown between uses. It
/// learns the item from EquippedItem broadcasts and tracks quantity from ItemQuantityChange. When
/// StartCooldown is called, it broadcasts RequestUseEquipment and greys out until the cooldown
/// ends, and in Hard mode the button is hidden.
/// </summary>
public class EquipmentButtonBehavior : MonoBehaviour {
	public GameObject EquipmentReadyAudioPrefab;
	//Equipment Button Icons
	private Dictionary<GameManager.StoreItemType, Transform> iconCollection = 
											new Dictionary<GameManager.StoreItemType, Transform>();
	
	public UILabel ul;
	//Keep track of the item
	public GameManager.StoreItemType localItemType;
	public int localItemQuantity;
	public float localItemCooldown;
	
	//Common settings, to keep track of whether or not you can equip
	public bool equipmentReady = true;
	/// <summary>
	/// Seconds left before the button is ready again, counted down in Update.
	/// </summary>
	public float cooldownCountdown;
	
	//For UI feedback - Color of the button, used to keep track of equipment readiness
	public Color enabledColor;
	public Color disabledColor;
	public GameObject buttonBackground;
	private UISlicedSprite buttonBackgroundColor;
	
	public GameManager.GameStateRecord localGameState;
	
	//Tracked to determine whether or not to present the equipment button
	public GameManager.GameMode localGameMode = GameManager.GameMode.Normal;
	
	void Awake(){
		Messenger.AddListener<StoreItemBehavior.ItemRecord>("EquippedItem", 
                                                    new Callback<StoreItemBehavior.ItemRecord>(OnEquippedItem));
		Messenger.AddListener<GameManager.StoreItemType, int, bool>("ItemQuantityChange", 
		                                                  new Callback<GameManager.StoreItemType, int, bool>(OnItemQuantityChange));
		Messenger.AddListener<GameManager.GameMode>("GameMode", new Callback<GameManager.GameMode>(OnGameMode));
		Messenger.AddListener<GameManager.GameStateRecord>("GameStateChange", new Callback<GameManager.GameStateRecord>(OnGameStateChange));
		//Equipment Ready vs not color
		if(buttonBackground != null){
			buttonBackgroundColor = buttonBackground.GetComponent<UISlicedSprite>();
		}
		//Add Equipment button icon to the collection
		Transform equipmentIcon = gameObject.transform.FindChild("MegaLife Icon Group");
		if(equipmentIcon != null){
			iconCollection.Add(GameManager.StoreItemType.MegaLifeExtender, equipmentIcon);
		}
		equipmentIcon = gameObject.transform.FindChild("Life Icon Group");
		if(equipmentIcon != null){
			iconCollection.Add(GameManager.StoreItemType.LifeExtender, equipmentIcon);
		}
		equipmentIcon = gameObject.transform.FindChild("MegaDeath Icon Group");
		if(equipmentIcon != null){
			iconCollection.Add(GameManager.StoreItemType.MegaDeathKiller, equipmentIcon);
		}
		equipmentIcon = gameObject.transform.FindChild("Death Icon Group");
		if(equipmentIcon != null){
			iconCollection.Add(GameManager.StoreItemType.DeathKiller, equipmentIcon);
		}
		//Turn off the icons until they are needed
		foreach (KeyValuePair<GameManager.StoreItemType, Transform> kvp in iconCollection) {
			NGUITools.SetActive(kvp.Value.gameObject, false);
		}
		NGUITools.SetActive(gameObject, true);
	}
	
	void Start () {
		// Listeners are registered in Awake, so they are in place before these requests go out.
		Messenger.Broadcast("RequestGameMode");
		Messenger.Broadcast("RequestEquippedItem");
	}
	
	void OnGameStateChange(GameManager.GameStateRecord argState){
		localGameState = argState;
		if(argState.gameState == GameManager.GameStates.GameOver){
			// Clearing the countdown lets the next Update mark the button ready if it was cooling
			// down.
			cooldownCountdown = 0f;
			NGUITools.SetActive(gameObject, true);
		}
	}
	
	void OnGameMode(GameManager.GameMode argGameMode){
		localGameMode = argGameMode;
	}
	
	void OnItemQuantityChange(GameManager.StoreItemType argType, int argQuantity, bool argAbsolute){
		if(localItemType == argType){
			// Absolute updates replace the count, others add to it: a count of 3 with a change of
			// -1 gives 2.
			if(argAbsolute){
				localItemQuantity = argQuantity;
			} else {
				localItemQuantity += argQuantity;
			}
			if(ul != null){
				ul.text = localItemQuantity.ToString() + "x";
			}
		}
	}
	
	/// <summary>
	/// Rebuilds an item record from the stored fields and reruns OnEquippedItem to refresh label
	/// and icon; only type, quantity and cooldown are read there, and the other fields are set so
	/// the struct is fully assigned before use.
	/// </summary>
	void OnActive(){
		StoreItemBehavior.ItemRecord localEquipment;
		localEquipment.itemType = localItemType;
		localEquipment.itemQuantity = localItemQuantity;
		localEquipment.itemCooldown = localItemCooldown;
		localEquipment.defaultPrice = 0;
		localEquipment.itemPrice = 0;
		localEquipment.itemIsEquipped = true;
		localEquipment.itemUniqueName = "hi";
		localEquipment.itemMaxQuantity = 0;
		localEquipment.totalItemsPurchased = 0;
		OnEquippedItem(localEquipment);
	}
	
	void OnEquippedItem(StoreItemBehavior.ItemRecord argItem){
		localItemType = argItem.itemType;
		localItemQuantity = argItem.itemQuantity;
		localItemCooldown = argItem.itemCooldown;
		// Hard mode hides the button whatever is equipped; in other modes an item type of None
		// hides it.
		if(localGameMode != GameManager.GameMode.Hard){
			if(localItemType == GameManager.StoreItemType.None){
				NGUITools.SetActive(gameObject, false);
			} else {
				NGUITools.SetActive(gameObject, true);
				//Turn off all the other equipment icons
				foreach (KeyValuePair<GameManager.StoreItemType, Transform> kvp in iconCollection) {
					NGUITools.SetActive(kvp.Value.gameObject, false);
				}
				//Update the Label
				if(ul != null){
					ul.text = localItemQuantity.ToString() + "x";
				}
				//Turn on the correct icon!!
				Transform chosenType;
				// A type with no icon group leaves every icon off but still shows the label.
				if(iconCollection.TryGetValue(localItemType, out chosenType)){
					NGUITools.SetActive(chosenType.gameObject, true);
				}
			}
		} else {
			NGUITools.SetActive(gameObject, false);
		}
	}
	
	void StartCooldown(){
		// Use needs at least one item and a finished cooldown; the quantity itself is not changed
		// here.
		if(localItemQuantity > 0){
			if(equipmentReady){
				equipmentReady = false;
				Messenger.Broadcast("RequestUseEquipment");
				// E.g. a 30-second item cooldown keeps the button grey for 30 seconds of Update
				// time.
				cooldownCountdown = localItemCooldown;
				if(buttonBackgroundColor != null){
					buttonBackgroundColor.color = disabledColor;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!equipmentReady){
			cooldownCountdown -= Time.deltaTime;
			// The ready sound sits inside the background check, so it plays only when that sprite
			// exists and the game is active.
			if(cooldownCountdown <= 0){
				equipmentReady = true;
				if(buttonBackgroundColor != null){
					buttonBackgroundColor.color = enabledColor;
					if(EquipmentReadyAudioPrefab != null && localGameState.gameState == GameManager.GameStates.GameActive){
						Instantiate(EquipmentReadyAudioPrefab);
					}
				}
			}
		}
	}
}
