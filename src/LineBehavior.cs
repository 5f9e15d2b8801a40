/*
 * Holds one drawn line as cube segments plus a list of corner points. AddLineSegment adds a
 * segment and its points until the summed length passes MaxSize. Update either redraws the points
 * through the LineRenderer and fades it, or in debug shows the cube segments and a countdown
 * instead. KillMe starts the fade timer, and IAmDead turns true when it runs out so an owner can
 * remove the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineBehavior : MonoBehaviour {
	public bool debugEnabled = false;
	private List <GameObject> lineObjects = new List <GameObject> ();
	private int segmentCount;
	/// <summary>
	/// Zero means no countdown is running; HandleDeath only counts down while this is positive.
	/// </summary>
	public float deathDelay = 0f;
	public float deathDelayStart = 0f;
	public bool iAmDead = false;
	private List <Vector3> prettyLinePoints = new List <Vector3> ();
	public GameObject deathCountDown;
	private Vector3 defaultScale = new Vector3(0.2f,0.2f,0.2f);
	/// <summary>
	/// Sum of the segment lengths added so far, compared with maxSize by TooBig.
	/// </summary>
	private float size = 0f;
	private float maxSize = 10f;	// size of the line (ie how big it can get)

	public float Size {
		get {return size;}
	}
	
	public float MaxSize {
		get {return maxSize;}
		set { maxSize = value;}
	}

	public bool IAmDead {
		get {return iAmDead;}	
	}
	
	/// <summary>
	/// deathDelayStart keeps the full duration for the fade ratio in CreatePrettyLine.
	/// </summary>
	public void KillMe (float argDelay = 10f) {
		deathDelay = argDelay;
		deathDelayStart = deathDelay;
	}
	
	// Use this for initialization
	void Initialize () {
		lineObjects.Clear();
	}
	
	// Use this for initialization
	void Start () {
		Initialize();
	}
	
	void HandleDeath() {
		if (deathDelay > 0) {
			deathDelay -= Time.deltaTime;
			// Crossing zero sets the flag once; deathDelay then stays at or below zero and is not
			// counted again.
			if (deathDelay <= 0f) {
				iAmDead = true;
			}
		}
	}
	
	void HandleCountDownText() {
		if (lineObjects.Count > 0) {
			deathCountDown.gameObject.renderer.material.color = Color.black;
			Vector3 v = lineObjects[0].transform.position;			
			TextMesh tm = (TextMesh)deathCountDown.GetComponent(typeof(TextMesh));
			tm.text = deathDelay.ToString("0.00");
			deathCountDown.transform.position = v;
		}
	}
	
	public void OnDebugStatus(bool argDebug) {
		debugEnabled = argDebug;
		
		if (debugEnabled) {
			deathCountDown.SetActive(true);
		}
		else {
			deathCountDown.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		HandleDeath();
		
		if (!debugEnabled) {
			CreatePrettyLine();
		}
		else {
			HandleCountDownText();
		}
	}
	
	public void AddLineSegment (Vector3 argStartLoc, Vector3 argEndLoc, bool argForce = false) {
		
		// Checked before adding, so the last segment can overshoot: at size 9.8 with maxSize 10, a
		// 0.5 segment is accepted and size becomes 10.3.
		if (!TooBig() || argForce) {
			// Consecutive segments share endpoints, so each point is stored only once.
			if (!prettyLinePoints.Contains(argStartLoc)) {
				prettyLinePoints.Add(argStartLoc);	
			}
			if (!prettyLinePoints.Contains(argEndLoc)) { 
				prettyLinePoints.Add (argEndLoc);
			}
		
			GameObject line = GameObject.CreatePrimitive(PrimitiveType.Cube);
			Vector3 pos = Vector3.Lerp(argStartLoc, argEndLoc, 0.5f);
			Vector3 scale = defaultScale;
			// A zero-length segment keeps the default 0.2 depth.
			if (Vector3.Distance(argStartLoc, argEndLoc) > 0) {
				scale.z = Vector3.Distance(argStartLoc, argEndLoc);
			}
			line.transform.localScale = scale;
			//Put it down at the start and look at point b...
			line.transform.position = argStartLoc;
			line.transform.LookAt(argEndLoc);
			line.transform.position = pos;
			//Set colors... b/w
			if (segmentCount % 2 == 0) {
				line.renderer.material.color = Color.white;
			}
			else {
				line.renderer.material.color = Color.black;
			}
			
			if (!debugEnabled) {
				// Segments stay hidden outside debug; the LineRenderer draws the visible line.
				line.renderer.enabled = false;
			}
			segmentCount++;
			line.name = "Segment " + segmentCount;
	
			line.transform.parent = gameObject.transform;		// Hook to the manager to clean them all up
		
			//add to list to kill later and add to size count
			lineObjects.Add(line);
			size += line.transform.localScale.z;
		}
	}
	
	bool TooBig () {
		return (size > maxSize);	
	}
	
	void CreatePrettyLine() {
		LineRenderer lineRenderer = (LineRenderer)gameObject.GetComponent(typeof(LineRenderer));
		
		//Check for start fading down...
		if (deathDelay > 0f) {
			// Alpha runs from 1.4 down toward 0.4: after KillMe(0.5), 0.25 s left gives 0.25/0.5 +
			// 0.4 = 0.9.
			Color clr = new Color(0f,1f,0f,(deathDelay/deathDelayStart) + 0.4f);
			lineRenderer.SetColors(clr,clr);
		}		
		
		// The whole vertex list is rewritten every frame from prettyLinePoints.
		lineRenderer.SetVertexCount(prettyLinePoints.Count);
		int lcv = 0;
		foreach(Vector3 v in prettyLinePoints) {
			lineRenderer.SetPosition(lcv,v);
			lcv++;
		}
		
	}
}
