using UnityEngine;


public class ChanceCubeBehavior : MonoBehaviour {
	private bool collisionHandled;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void HandleCollision(GameObject other){
		// The spawn broadcast fires once per cube, however many collisions follow.
		if(!collisionHandled){
			collisionHandled = true;
			Messenger.Broadcast<Vector3>("SpawnHelpers", this.gameObject.transform.position);
		}
	}
}
