/*
 * Applies a heal when UseEquipment names this itemType. It broadcasts HealthChange, takes one from
 * the item's quantity, and spawns the effect at the last position received from DistanceChange.
 */
using UnityEngine;

public class UseHealthEquipment : MonoBehaviour
{
	public GameObject healthEffectPrefab;
	/// <summary>
	/// Stays at the zero vector until the first DistanceChange arrives.
	/// </summary>
	private Vector3 effectPosition;
	public GameManager.StoreItemType itemType;
	public float healPercent;
	private float maxHealth;
	public float heal;

	private void Awake()
	{
		Messenger.AddListener<GameManager.StoreItemType>("UseEquipment", OnUseEquipment);
		Messenger.AddListener<float>        ("MaxHealth", OnMaxHealthChange);
		Messenger.AddListener<float, Vector3>("DistanceChange", OnDistanceChange);
	}
	
	private void Start()
	{
	}
	
	private void RenderHealthEffect()
	{
		if(healthEffectPrefab != null)
		{
			Instantiate(healthEffectPrefab, effectPosition, Quaternion.identity);
		}
	}
	
	private void OnDistanceChange(float argDist, Vector3 argPos)
	{
		effectPosition = argPos;
		effectPosition.z--; //place it behind the cube so its easy to see.
	}
	
	private void OnUseEquipment(GameManager.StoreItemType argType)
	{
		if(argType == itemType)
		{
			Messenger.Broadcast<float>("HealthChange", heal);
			Messenger.Broadcast<GameManager.StoreItemType, int, bool>("ItemQuantityChange", itemType, -1, false);
			RenderHealthEffect();
		}
	}
	
	private void OnMaxHealthChange(float argChange)
	{
		maxHealth = argChange;
		// Recomputed on each MaxHealth message; until then the inspector value of heal is used.
		// For example, max 200 with healPercent 25 gives 50.
		heal = maxHealth * (healPercent / 100f);
	}
	
	void Update() 
	{
	
	}
}
