/*
 * Shows this label at full alpha when a PlayerLeveledUp message says true and hides it otherwise.
 * The label is looked up in Start, which must run before the first message.
 */
using UnityEngine;

public class UpdatePlayerLevelUpGuiGameOverScreen : MonoBehaviour
{
	private UILabel levelUpLabel;
	public bool leveledUp = false;
	
	private void Awake()
	{
		Messenger.AddListener<bool>("PlayerLeveledUp", OnPlayerLeveledUp);
	}
	
	private void Start()
	{
		levelUpLabel = gameObject.GetComponent<UILabel>();
	}
	
	private void OnPlayerLeveledUp(bool argLeveledUp)
	{
		leveledUp = argLeveledUp;
		
		if(leveledUp)
		{
			levelUpLabel.alpha = 1f;
		}
		else
		{
			levelUpLabel.alpha = 0;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
