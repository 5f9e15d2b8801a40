/*
 * Hides this reminder panel at Start and requests the player record, then shows the panel only
 * when the player has not rated and the reminder count exceeds 15. A count of 16 shows the panel;
 * 15 does not. Each button handler broadcasts the choice with a count of 0, OnRate also opens an
 * app store link, and every handler hides the panel after half a second.
 */
using UnityEngine;

public class UserRemindersPanelBehavior : MonoBehaviour
{
	private GameManager.PlayerRecord localPlayerRecord;
    private const int countThreshold = 15;

	private void Awake()
	{
		Messenger.AddListener<GameManager.PlayerRecord>("ShowReminderPanel", OnShowReminderPanel);
	}

	private void OnShowReminderPanel(GameManager.PlayerRecord argRec)
	{
		if((argRec.playerRatedGame == GameManager.PlayerRatedGame.No) && (argRec.rateGameReminderCount > countThreshold))
		{
			NGUITools.SetActive(gameObject, true);
		}
	}
	
	private void Start()
	{
		NGUITools.SetActive(gameObject, false);
		Messenger.Broadcast("RequestReminderPanel");
	}
	
	private void OnRate()
	{
		Messenger.Broadcast<GameManager.PlayerRatedGame, int>("PlayerRatedGame", GameManager.PlayerRatedGame.Yes, 0);		
		Application.OpenURL("market://details?id=com.TelroMex.BouncingBombs");
		
		// Invoke looks up the method by its name, so the string must match DisablePanel.
		Invoke("DisablePanel", 0.5f);
	}
	
	private void OnDelayRate()
	{
		Messenger.Broadcast<GameManager.PlayerRatedGame, int>("PlayerRatedGame", GameManager.PlayerRatedGame.No, 0);
		Invoke("DisablePanel", 0.5f);
	}
	
	private void OnNeverRate()
	{
		Messenger.Broadcast<GameManager.PlayerRatedGame, int>("PlayerRatedGame", GameManager.PlayerRatedGame.Never, 0);
		Invoke("DisablePanel", 0.5f);
	}
	
	private void DisablePanel()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
