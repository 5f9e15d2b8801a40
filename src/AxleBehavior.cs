/*
 * Forces the object's world rotation back to identity every frame, which cancels any rotation
 * inherited from a parent.
 */
using UnityEngine;

public class AxleBehavior : MonoBehaviour {
	
	void Start () {
	}

	void Update () {
        gameObject.transform.rotation = Quaternion.identity;
	}
}
