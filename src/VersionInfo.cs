/*
 * Writes GameManager.VersionInfo into this object's label once at Start, if a label is present.
 */
using UnityEngine;

public class VersionInfo : MonoBehaviour
{
	private UILabel lb;
	
	private void Start()
	{
		lb = gameObject.GetComponent<UILabel>();
		
		if(lb != null)
		{
			lb.text = GameManager.VersionInfo;
		}
	}
	
	void Update () 
	{
	
	}
}
