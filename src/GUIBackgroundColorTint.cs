/*
 * Tints this object's sprite or sliced sprite with the colour from each NewColor broadcast,
 * starting at opaque white in Awake.
 */
using UnityEngine;

public class GUIBackgroundColorTint : MonoBehaviour {
	private UISprite backgroundSprite;
	private UISlicedSprite backgroundSlicedSprite;
	private Color defaultColor = new Color(1f, 1f, 1f, 1f);

	// Use this for initialization
	void Awake(){
		Messenger.AddListener<Color>("NewColor", new Callback<Color>(OnNewColor));
		backgroundSprite = gameObject.GetComponent<UISprite>();
		backgroundSlicedSprite = gameObject.GetComponent<UISlicedSprite>();
		SetBackground(defaultColor);
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Either component may be missing; each one found gets the colour, so an object with neither
	/// ignores the broadcasts.
	/// </summary>
	void SetBackground(Color argColor){
		if(backgroundSprite != null){
			backgroundSprite.color = argColor;
		}
		if(backgroundSlicedSprite != null){
			backgroundSlicedSprite.color = argColor;
		}
	}
	
	void OnNewColor(Color argColor){
		SetBackground(argColor);
	}
}
