/*
 * While the mouse drags over this object's collider, writes the input position and its viewport
 * and world conversions through Camera.main to a label, with checkboxes choosing which conversions
 * appear.
 */
using UnityEngine;

public class TestingScreenToWorld : MonoBehaviour {
	public UILabel posLabel;
	public UICheckbox screenToWorld,
						screenToViewPort,
						viewPortToWorld;

	// Use this for initialization
	void Start () {
	
	}

	private Vector3 GetInputPos() {
		Vector3 pos = Vector3.zero;
		// On Android the first touch is used and z stays 0; with no touch it returns the origin.
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.touchCount > 0) {
				pos.x = Input.GetTouch(0).position.x;
				pos.y = Input.GetTouch(0).position.y;
			}
		} else {
			pos = Input.mousePosition;
		}

		return pos;
	}

	void OnMouseUp()
	{
		posLabel.text += "\nMouse Finished Dragging";
	}

	void OnMouseDrag() {
		Vector3 inputPos;
		Vector3 pos;
		inputPos = GetInputPos();
		posLabel.text = "Screen Pos:  " + inputPos + "\n";

		
		
		if (screenToViewPort.isChecked) {
			pos = Camera.main.ScreenToViewportPoint(inputPos);
			posLabel.text += "ViewPt Pos:  " + pos + "\n";
		}
		
		// ScreenToWorldPoint takes z as the distance from the camera, so with z 0 a perspective
		// camera returns its own position.
		if (screenToWorld.isChecked) {
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(inputPos);
			posLabel.text += "World 1 Pos: " + worldPos + "\n";
		}
		
		if (viewPortToWorld.isChecked) {
			pos = Camera.main.ScreenToViewportPoint(inputPos);
			Vector3 worldPos = Camera.main.ViewportToWorldPoint(pos);
			posLabel.text += "World 2 Pos: " + worldPos;
		}
	} 
}
