using UnityEngine;

public class WallPlacementBehavior : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		// Screen pixel (0,0) is the bottom-left corner.
		Vector3 botLeftScreenCoord 		= Camera.main.ScreenToWorldPoint (new Vector3(0, 0, 0));
		Vector3 topLeftScreenCoord 		= Camera.main.ScreenToWorldPoint (new Vector3(0, localDim.y, 0));
		Vector3 botRightScreenCoord 	= Camera.main.ScreenToWorldPoint (new Vector3(localDim.x, 0, 0));
		Vector3 topRightScreenCoord 	= Camera.main.ScreenToWorldPoint (new Vector3(localDim.x, localDim.y, 0));

		// Midpoint between opposite corners gives the world-space centre, used as the horizontal
		// wall's x and the vertical wall's y.
		float topBotWidth	= Mathf.Lerp (botLeftScreenCoord.x, topRightScreenCoord.x, 0.5f);
		float leftRightHeight 	= Mathf.Lerp (botLeftScreenCoord.y, topRightScreenCoord.y, 0.5f);


		// Positioning the left wall
		Vector3 leftPos = left.transform.position;
		Vector3 leftSize= new Vector3(leftRightWidth, Vector3.Distance(botLeftScreenCoord, topLeftScreenCoord), zScale);
		left.transform.localScale = leftSize;
		// Shift outward by half the width so the wall's inner face lines up with the screen edge
		// instead of straddling it.
		leftPos.x = botLeftScreenCoord.x - left.transform.localScale.x/2;
		leftPos.y = leftRightHeight;
		leftPos.z = zPosition;
		left.transform.position = leftPos;

		// Positioning the right wall
		Vector3 rightPos = right.transform.position;
		Vector3 rightSize= new Vector3(leftRightWidth, Vector3.Distance(botRightScreenCoord, topRightScreenCoord), zScale);
		right.transform.localScale = rightSize;
		rightPos.x = botRightScreenCoord.x + right.transform.localScale.x/2;
		rightPos.y = leftRightHeight;
		rightPos.z = zPosition;
		right.transform.position = rightPos;


		// Positioning the top wall
		Vector3 topPos = top.transform.position;
		Vector3 topSize= new Vector3(Vector3.Distance(topLeftScreenCoord, topRightScreenCoord), topBotHeight, zScale);
		top.transform.localScale = topSize;
		topPos.x = topBotWidth;
		// The top wall is placed above the upper screen edge, offset outward by half its height.
		topPos.y = topLeftScreenCoord.y + top.transform.localScale.y/2;
		topPos.z = zPosition;
		top.transform.position = topPos;


		// Positioning the bottom wall
		Vector3 botPos = bottom.transform.position;
		Vector3 botSize= new Vector3(Vector3.Distance(botLeftScreenCoord, botRightScreenCoord), topBotHeight, zScale);
		bottom.transform.localScale = botSize;
		botPos.x = topBotWidth;
		// The bottom wall sits below the lower screen edge, using the same half-thickness offset.
		botPos.y = botLeftScreenCoord.y-bottom.transform.localScale.y/2f;
		botPos.z = zPosition;
		bottom.transform.position = botPos;

	}
	
	// Update is called once per frame
	void Update () {
	
	}


	// Dimension of the screen in pixels
	private Vector2 localDim;

	public GameObject left, right, top, bottom;

	// The width of the wall
	private float topBotHeight		= 2f;
	private float leftRightWidth 	= 2f;
	private float zPosition;
	private float zScale			= 2f;

	/// <summary>
	/// Awake runs before Start, so the screen size and z depth are ready when the walls are placed.
	/// The left wall must be assigned or this throws.
	/// </summary>
	void Awake()
	{
		localDim.x = Screen.width;
		localDim.y = Screen.height;

		zPosition = left.transform.position.z;
	}
}
