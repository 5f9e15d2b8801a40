/*
 * Turns pointer drags into drawn lines and removes them when they expire. Dragging inside the
 * board starts a new LineBehavior object, up to maxLinesAllowed live lines, and each later point
 * at least minDrawDist from the last adds a segment to the newest line. Releasing starts that
 * line's fade. While the game is active, Update removes lines whose countdown has finished.
 * Game-state broadcasts turn the collider on only in the active state, and game over clears every
 * line and asks for the board size again.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineManager : MonoBehaviour {
	/// <summary>
	/// Points of the stroke in progress; an empty list means the next in-bounds drag point starts a
	/// new line.
	/// </summary>
	private List <Vector3> touchPoints = new List <Vector3> ();
	public List <GameObject> lineObjects = new List <GameObject>();
	
	// Configuration Values....
	private int maxLinesAllowed = 3;
	public bool debugEnabled = false;
	/// <summary>
	/// Passed to KillMe on release, so a finished line fades over half a second.
	/// </summary>
	private float defaultDeathTime = 0.5f;		// how fast the lines should fade
	private float zPosition = 0f;
	private float minDrawDist = 0.4f;
	public GameObject linePrefab;
	private int lineObjectCount = 0;
	/// <summary>
	/// Width and height of a board centered on the origin, replaced by a BoardDim broadcast.
	/// </summary>
	private Vector2 boardDim = new Vector2(23,33);
	private GameManager.GameStateRecord localGameState = new GameManager.GameStateRecord();

	// Getter/Setter...
	public Vector2 BoardDim {
		get { return boardDim;}
		set { boardDim = value;}
	}
	
	void OnDebugStatus(bool argDebug) {
		debugEnabled = argDebug;
	}
	
	void OnRequestBoardDim(Vector2 argDim) {
		boardDim = argDim;
	}
	
	void OnGameStateChange(GameManager.GameStateRecord argState) {
		localGameState = argState;
		// Disabled first so that only GameActive turns it back on; with the collider off, the
		// mouse callbacks do not fire.
		gameObject.collider.enabled = false;
		
		switch (localGameState.gameState) {
		case GameManager.GameStates.GameActive:
			gameObject.collider.enabled = true;
			break;
		case GameManager.GameStates.GameOver:
			Initialize();
			break;
		case GameManager.GameStates.GamePaused:
			break;
		case GameManager.GameStates.Loading:
			break;
		}
	}

	void Initialize() {
		//Clean up.
		touchPoints.Clear();
		
		foreach(GameObject lineCollect in lineObjects) {
			Destroy(lineCollect);
		}
		
		lineObjects.Clear();
		//Request Board Dim
		Messenger.Broadcast("RequestBoardDim");
	}
		
	/// <summary>
	/// Returns null for an out-of-range index, such as Count - 1 on an empty list.
	/// </summary>
	LineBehavior GetLineBehavior (int argIndex) {
		LineBehavior lb = null;
		
		//Check to see if the argIndex is in bounds
		if (argIndex >= 0 && argIndex < lineObjects.Count) {
			lb = lineObjects[argIndex].GetComponent<LineBehavior>();
		}
		return lb;
	}
	
	// Use this for initialization
	void Awake () {
		Messenger.AddListener <Vector2> ("BoardDim", OnRequestBoardDim);
		Messenger.AddListener <GameManager.GameStateRecord> ("GameStateChange", OnGameStateChange);
		Messenger.AddListener <bool> ("DebugStatus", OnDebugStatus);
	}
	
	// Use this for initialization
	void Start () {
		Initialize();
	}
	
	void RemoveLine(int argIndex) {
		if ((lineObjects.Count > argIndex) && argIndex >= 0) {
			GameObject myLine = lineObjects[argIndex];
			Destroy(myLine);
			lineObjects.RemoveAt(argIndex);
		}
	}
	
	void CheckForDeadLines() {
		for (int i=0; i < lineObjects.Count; i++) {
			LineBehavior lb = GetLineBehavior(i);
			if (lb != null) {
				if (lb.IAmDead) {
					RemoveLine(i);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (localGameState.gameState == GameManager.GameStates.GameActive) {
			CheckForDeadLines();
		}
	}
	
	bool PointInBounds(Vector3 argPoint) {
		bool inBounds = false;
		// With a 23 by 33 board, a point counts only when |x| < 11.5 and |y| < 16.5; points on the
		// edge are excluded.
		if ((Mathf.Abs(argPoint.x) < boardDim.x / 2) && (Mathf.Abs(argPoint.y) < boardDim.y / 2)) {
			inBounds = true;
		}
		return inBounds;
	}

	void CreateNewLine() {

		// At the cap nothing is created and touchPoints stays empty, so each later drag frame
		// tries again.
		if (lineObjects.Count < maxLinesAllowed) {
			Vector3 pos = Camera.main.ScreenToWorldPoint(GetInputPos());
			pos.z = zPosition;
			lineObjectCount++;
			touchPoints.Clear();
			touchPoints.Add(pos);
			
			//make the new Object and store it;
			GameObject newLine = Instantiate(linePrefab) as GameObject;
			newLine.name = "Line " + lineObjectCount;
			newLine.transform.parent = gameObject.transform;
			LineBehavior lb = newLine.GetComponent<LineBehavior>();
			if (lb != null) {
				// set debug...
				lb.OnDebugStatus(debugEnabled);
			}
			lineObjects.Add(newLine);
		}
	}
	
	void OnMouseDown() {
	}
	
	void OnMouseUp() {
		// Only the newest line is told to fade; older lines got their countdowns on earlier
		// releases.
		LineBehavior lb = GetLineBehavior(lineObjects.Count -1);
		if (lb != null) {
			lb.KillMe(defaultDeathTime);
		}
		touchPoints.Clear();
	}

	Vector3 GetInputPos () {
		// This is here for Mobile space... as the touch is preferred over the mouse...
		Vector3 pos = Vector3.zero;
		if (Application.platform == RuntimePlatform.Android) {
			// With no touch, the position stays at the zero vector.
			if (Input.touchCount > 0) {
				pos.x = Input.GetTouch(0).position.x;
				pos.y = Input.GetTouch(0).position.y;
			}
		}
		else {
			pos = Input.mousePosition;
		}
		
		return pos;
		
	}
	
	void OnMouseDrag() {
		Vector3 pos = Camera.main.ScreenToWorldPoint(GetInputPos());
		pos.z = zPosition;
		// Out-of-bounds drag points are dropped without ending the stroke.
		if (PointInBounds(pos)) {
			if (touchPoints.Count == 0) {
				CreateNewLine();
			}
			else if (Vector3.Distance(touchPoints[touchPoints.Count - 1],pos) >= minDrawDist) {
				//Go see if this line allows for any more lines to be created
				LineBehavior lb = GetLineBehavior(lineObjects.Count - 1);
				if (lb != null) {
					lb.AddLineSegment(touchPoints[touchPoints.Count -1], pos, false);
				}		
	
				// Stored even when the line rejects the segment for being too long, so the next
				// distance check uses the newest point.
				touchPoints.Add(pos);
			}
		}
	}
}
