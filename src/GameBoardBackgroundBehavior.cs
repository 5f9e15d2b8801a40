/*
 * Swaps the board's renderer material to match the equipped background, loading it by enum name
 * from the "Background Materials" resources folder. Awake subscribes to equip and game-state
 * messages, and Start and each level load ask for the equipped background, whose reply comes back
 * through OnEquippedBackground. An owned background is remembered as current, while an unowned one
 * is shown only as a preview and reverted when the menu leaves the background equipment screen.
 */
using UnityEngine;

public class GameBoardBackgroundBehavior : MonoBehaviour {
	private StoreItemBehaviorBackground.ItemRecord backgroundRecord;
	private StoreItemBehaviorBackground.BackgroundType currentBackground;

	// Use this for initialization
	void Awake () {
		Messenger.AddListener<StoreItemBehaviorBackground.ItemRecord>("EquippedBackground",OnEquippedBackground);
		Messenger.AddListener<GameManager.GameStateRecord>("GameStateChange",OnGameStateChange);

	}

	void Start () {
		// Fallback used until the equip reply arrives; Awake has already registered the listener,
		// so the reply to the request below is received.
		currentBackground = StoreItemBehaviorBackground.BackgroundType.BackMaterialPaper;
		Messenger.Broadcast("RequestEquippedItemBackground");
	}
	void OnLevelWasLoaded(int level) {
		Messenger.Broadcast("RequestEquippedItemBackground");
	}

	private void OnGameStateChange(GameManager.GameStateRecord argState) {
		if (argState.menuState != GameManager.MenuStates.EquipmentBackground){
			// Reverts only when the last record shown is unowned (quantity below one) and is not
			// the remembered background, so owned picks stay.
			if (backgroundRecord.itemQuantity < 1 && backgroundRecord.itemType != currentBackground){
				SetBackground(currentBackground);
			}
		}
	}

	private void SetBackground(StoreItemBehaviorBackground.BackgroundType argType){
		Material newMaterial = Resources.Load ("Background Materials/" + argType.ToString(),typeof(Material)) as Material;
		if (newMaterial != null) {
			gameObject.renderer.material = newMaterial;
		}
		else{
			// On a failed load the previous material stays on the renderer.
			Debug.Log ("Failed to load Background Material: " + argType.ToString());
		}
	}

	private void OnEquippedBackground(StoreItemBehaviorBackground.ItemRecord argRec){
		backgroundRecord = argRec;
		SetBackground(backgroundRecord.itemType);
		if (backgroundRecord.itemQuantity > 0){
			currentBackground = backgroundRecord.itemType;
			 
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
