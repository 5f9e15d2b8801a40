using UnityEngine;

public class WellenorTestBehavior : MonoBehaviour {
	public UILabel labelToUpdate;

	/// <summary>
	/// Shows the name of the GameObject passed in, so a test can check which object was targeted.
	/// </summary>
	void UpdateMe(GameObject argGo)
	{
		labelToUpdate.text = argGo.name;
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
