using UnityEngine;
using System.Collections.Generic;

public class LoadingTips : MonoBehaviour {
	public UILabel tipLabel;
	public GameObject target;
	
	List <string> tips = new List<string>();
	private void PopulateTips() {
		//Make sure to drop teh target objects in the list's Parent in the editor.
		
		tips.Add("Acquire [E7EE09]Yellow Coins[-] to spend on Equipment");
		tips.Add("Collect [00FFFF]Cyan Crosses[-] to increase Bobby's health");
		tips.Add("Avoid [FF0000]Red Skulls...[-] They'll hurt Bobby");
		tips.Add("Snag [00FF00]Mega Cubes[-] to release special items");
		tips.Add("Equipment Power-ups are [ff0000]unavailable[-] in Hard Mode");
		tips.Add("[00ff00]Mini-Bombs[-] destroy [ff0000]Red Skulls[-] without hurting Bobby");
		tips.Add("Distance traveled by [00ff00]Mini-Bombs[-] adds to your overall score");
		tips.Add("Swipe-and-hold to keep your [00ff00]Green Barrier[-] from fading away");
		// Duplicates raise this tip's chance of being picked to 3 in 21.
		tips.Add("Swipe-and-hold to keep your [00ff00]Green Barrier[-] from fading away");    // Adding to offset the amount due to freemium model
		tips.Add("Swipe-and-hold to keep your [00ff00]Green Barrier[-] from fading away");    // Adding to offset the amount due to freemium model
		tips.Add("Brush past [ff0000]Red Skulls[-] without touching them to earn some extra coins");
		tips.Add("The longer Bobby stays [00ffff]alive[-], the higher the distance multiplier will grow");
		tips.Add("Personalize your game by purchasing [009900]Backgrounds[-] from the Equipment Shop");
		tips.Add("Check out the [009900]Leaderboards[-] to see if you've cracked the Top 100");
		tips.Add("You can change your name from the [009900]Player Stats[-] Menu");
		tips.Add("You can't collect [00ffff]C[-][ff0000]u[-][ffff00]b[-][00ff00]e[-][00ffff]s[-] until they reach their max size");
		tips.Add("Watch out for Bobby's [ff0000]Wick[-]. It may cause Bobby to bounce unpredictably");
		tips.Add("This [009900]Tip[-] intentionally left blank");
		tips.Add("These aren't the [009900]Tips[-] you're looking for. Move along... move along");
		tips.Add("Power-ups take time to [009900]Cool Down[-]. Check the [009900]Equipment[-] Menu for cool down rates");
		tips.Add("Items released from [00ff00]Mega Cubes[-] will help you more than normal items");
	}
	
	/// <summary>
	/// Loads the equipped background, sends the main menu request, then hides the tips.
	/// </summary>
	void LoadingFinished() {
		//Tell mainmenu to load up the selected background item and shut off...
		Messenger.Broadcast("RequestEquippedItemBackground");
		if (target != null) {
			// DontRequireReceiver keeps a target without the handler from logging an error.
			target.SendMessage("RequestMainMenu",gameObject, SendMessageOptions.DontRequireReceiver);
		}
		NGUITools.SetActive(gameObject, false);
	}
	
	// Use this for initialization
	void Start () {
		PopulateTips();
		
		if (tips.Count > 0) {
			// Integer Random.Range excludes the upper bound, so any index is valid.
			int index = Random.Range(0,tips.Count);
			tipLabel.text = tips[index];
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
