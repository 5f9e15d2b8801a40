/*
 * Makes the bomb sprite blink: a countdown alternates an open-eyes spell of 3 to 7 seconds with a
 * 0.2-second closed-eyes frame, switching first one second after start.
 */
using UnityEngine;

public class MainMenuBombBlinkBehavior : MonoBehaviour 
{
	public UISprite bombSprite;
	public Vector3 localScale = new Vector3(30, 42, 1);
	
	string openEyes = "Bomb-64x64";
	string closeEyes = "Bomb-Blink-64x64";
	bool isOpenEyes = true;
	float delay = 1.0f;
		
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		delay -= Time.deltaTime;
		
		if(delay <= 0)
		{
			if(isOpenEyes)
			{
				bombSprite.spriteName = openEyes;
				delay = Random.Range(3f, 7f); 
			}
			else
			{
				bombSprite.spriteName = closeEyes;
				delay = .2f;
			}

			gameObject.transform.localScale = localScale;
			
			// The flag names the sprite to show at the next switch, so it flips after every
			// switch.
			isOpenEyes = !isOpenEyes;
		}
	}	
}
