using UnityEngine;

public class UpdateCloseCallGui : MonoBehaviour {

	private int closeCall = 0;
	private UILabel closeCallLabel;
	public string formatString = "D3";
	// Use this for initialization
	
	void Start () {
		closeCallLabel = gameObject.GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void Awake() {
		Messenger.AddListener("CloseCall", (Callback<int>)OnChange);
	}
	
	void OnChange(int argChange) {
		closeCall = argChange;
		// Label is fetched in Start; a message before then finds it unset.
		closeCallLabel.text = closeCall.ToString(formatString);
	}
}
