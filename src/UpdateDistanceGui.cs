/*
 * Writes each Distance message to this object's label as a whole number, rounded by
 * Convert.ToInt32 and padded by formatString, so with D7 the value 1234.6 shows as 0001235.
 */
using UnityEngine;
using System;

public class UpdateDistanceGui : MonoBehaviour {

	private float distance = 0;
	private UILabel distanceLabel;
	public string formatString = "D7";
	// Use this for initialization
	
	void Start () {
		distanceLabel = gameObject.GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void Awake() {
		Messenger.AddListener("Distance", (Callback<float>)OnChange);
	}
	
	void OnChange(float argChange) {
		distance = argChange;
		distanceLabel.text = Convert.ToInt32(distance).ToString(formatString);
	}
}
