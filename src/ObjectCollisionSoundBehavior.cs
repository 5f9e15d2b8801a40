using UnityEngine;

/// <summary>
/// Only exposes audioObject for the inspector; Start is empty and nothing here reads it.
/// </summary>
public class ObjectCollisionSoundBehavior : MonoBehaviour 
{
	public GameObject audioObject;
	
	// Use this for initialization
	void Start () 
	{
	
	}
}
