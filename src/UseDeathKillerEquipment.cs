/*
 * Reacts only to UseEquipment messages that match this instance's itemType. It broadcasts
 * KillDeathCube with isMega true only for MegaDeathKiller, then reduces that item's quantity by
 * one.
 */
using UnityEngine;

public class UseDeathKillerEquipment : MonoBehaviour
{
	public GameManager.StoreItemType itemType;
	
	private void Awake()
	{
		Messenger.AddListener<GameManager.StoreItemType>("UseEquipment", OnUseEquipment);
	}
	
	private void Start()
	{
	}
	
	private void OnUseEquipment(GameManager.StoreItemType argType)
	{
		if(argType == itemType)
		{
			bool isMega = false;
			
			if(itemType == GameManager.StoreItemType.MegaDeathKiller)
			{
				isMega = true;
			}
			
			Messenger.Broadcast<bool>("KillDeathCube", isMega);
			Messenger.Broadcast<GameManager.StoreItemType, int, bool>("ItemQuantityChange", itemType, -1, false);
		}
	}
	
	void Update () 
	{
	
	}
}
