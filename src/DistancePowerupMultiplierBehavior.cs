using UnityEngine;

public class DistancePowerupMultiplierBehavior : MonoBehaviour {

	public int distMult;
	public int testMult;
	public bool special;
	
	void Awake(){
		Messenger.AddListener<int, bool>("DistanceMultiplier", new Callback<int, bool>(OnChange));
	}
	
	// Use this for initialization
	void Start () {
		distMult = 2;
		testMult = 2;
	}
	
	void OnChange(int argDist, bool argSpecial){
		distMult = argDist;
		testMult = argDist;
		special = argSpecial;
	}
	
	// Update is called once per frame
	void Update () {
		// Update forces distMult back to testMult (a broadcast sets both). Each mismatch also
		// flips special.
		if(distMult != testMult){
			distMult = testMult;
			special = !special;
		}
	}
}
