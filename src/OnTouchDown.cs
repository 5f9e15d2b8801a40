using UnityEngine;

//Forwards touch phases to the line manager as mouse messages
public class OnTouchDown : MonoBehaviour 
{
	//Reference to LineManager script/object
	public GameObject lineManager;
	
	void Update () 
	{
		// Only touch 0 is read; Stationary and Canceled phases forward nothing to lineManager.
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase.Equals(TouchPhase.Began))
			{
				Debug.Log("Touch Begin");
				// SendMessage logs an error if lineManager has no matching method.
				lineManager.SendMessage("OnMouseDown");
			}
			else if (Input.GetTouch(0).phase.Equals(TouchPhase.Ended))
			{
				Debug.Log("Touch End");
				lineManager.SendMessage("OnMouseUp");
			}
			else if(Input.GetTouch(0).phase.Equals(TouchPhase.Moved))
			{
				Debug.Log("Touch Moved");
				lineManager.SendMessage("OnMouseDrag");
			}
		}
	}
}
