/*
 * Shows the current user name in this object's label and sends edited names out as UserNameChange
 * messages.
 */
using UnityEngine;

public class UIHandleUserNameChange : MonoBehaviour {
	
	public GameObject firstTimeEventListener;
	public UILabel invalidNameWarningLabel;
	private const string invalidNameWarningString = "[ff2200]Name not valid. Please try again[-]";
	private UILabel ul;
	void Awake() {
		Messenger.AddListener("UserName", (Callback<string>)OnUserName);
	}
	
	void Start () {
		ul = gameObject.GetComponent<UILabel>();
		Messenger.Broadcast("RequestUserName");
	}
	
	void OnUserName(string argName) {
		if(ul != null) {
			ul.text = argName;
		}
	}
	
	void OnSubmit() {
		if(ul != null) {
			// Drops the label's last character before checking, so "abcd" is submitted as "abc". A
			// name is accepted only when it is nonempty and has no question mark.
			string tempString = ul.text.Substring(0, ul.text.Length-1);
			if(!string.IsNullOrEmpty(tempString) && tempString.IndexOf("?") == -1) {
				Messenger.Broadcast("UserNameChange", tempString);
			}
		}
	}
	
	/// <summary>
	/// First-run variant: a valid name also clears the warning and asks firstTimeEventListener for
	/// help, and an invalid one shows the warning instead.
	/// </summary>
	void OnFirstTimeSubmit() {
		if(ul != null) {
			string tempString = ul.text.Substring(0, ul.text.Length-1);
			Debug.Log("Changing name for the first time: " + tempString);
			if(!string.IsNullOrEmpty(tempString) && tempString.IndexOf("?") == -1) {
				if(invalidNameWarningLabel != null){
					invalidNameWarningLabel.text = string.Empty;
				}
				
				Messenger.Broadcast("UserNameChange", tempString);
				
				if(firstTimeEventListener != null) {
					firstTimeEventListener.SendMessage("RequestHelp", SendMessageOptions.DontRequireReceiver);
				}
			} else {
				if(invalidNameWarningLabel != null){
					invalidNameWarningLabel.text = invalidNameWarningString;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
}
