/*
 * Shakes the main camera when a ShakeCamera message arrives. The handler sets intensity to 5, and
 * Update shrinks it each frame in proportion to itself while jittering x and y. At or below zero
 * the camera returns to (0, 0, -10).
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour {

	public float shakeInt = 0.0f;
	private Transform cam;
	private Vector3 rot;
	private float decrease = 5;
	private float magnitude = 5;

	void Awake() {
		Messenger.AddListener("ShakeCamera", OnShakeCamera);	
	}

	void OnDestroy() {
		Messenger.RemoveListener("ShakeCamera", OnShakeCamera);
	}

	void Start () {
		cam = Camera.main.transform;
		gameObject.transform.position = cam.position;
		rot = cam.position;
	}

	void OnShakeCamera ()
	{
		shakeInt = 5.0f;

	}

	void Update () {
		if (shakeInt <= 0) {
			shakeInt = 0;
			Vector3 newVector = new Vector3(0, 0, -10);
			rot = newVector;
			cam.position = rot;
		} else {
			shakeInt -= 1 * decrease * shakeInt * Time.deltaTime;
		}
		
		if(shakeInt > 0) {
			rot.x += Random.Range(-magnitude * shakeInt, magnitude * shakeInt);
			rot.y += Random.Range(-magnitude * shakeInt, magnitude * shakeInt);
			rot.Normalize();
			rot.z = -10;
			cam.position = rot;
		}

	}

}
