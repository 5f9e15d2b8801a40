/*
 * Gives a decorative object an optional random starting spin and a random lifespan, then fades its
 * colour and shrinks it as that lifespan ends.
 */
using UnityEngine;

public class TokenScaleColorBehavior : MonoBehaviour {

	public float deathDelay;
	public Vector2 deathDelayRange = new Vector2(20.0f, 40.0f);
	public bool timedDeath;
	public float animateThreshold = 2.0f;
	//
	public bool initialRotate;
	private TweenColor tc;
	private TweenScale ts;
	private Color savedColor;
	// Use this for initialization
	void Start () {
		savedColor = gameObject.renderer.material.color;
		tc = gameObject.GetComponent<TweenColor>();
		ts = gameObject.GetComponent<TweenScale>();
		if(tc != null) {
			Color tempColor = tc.to;
			// Swaps the tween target with the starting colour, so the tween heads back to the
			// start colour while savedColor keeps the configured target for the end phase.
			tc.to = savedColor;
			savedColor = tempColor;
		}
		
		if(initialRotate) {
			gameObject.transform.Rotate(new Vector3(0, 0, Random.Range(0, 360)));
		}
		
		if(timedDeath) {
			deathDelay = Random.Range(deathDelayRange.x, deathDelayRange.y);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(timedDeath) {
			deathDelay -= Time.deltaTime;
			if(deathDelay <= 0) {
				// Sent every frame once the delay runs out, until the parent destroys the object.
				SendMessageUpwards("KillChild", gameObject);
			}
			
			if(deathDelay <= animateThreshold){
				if(tc != null) {
					tc.to = savedColor;
				}
				if(ts != null) {
					// Inside the threshold the scale tween restarts on every frame, from the
					// current size toward a tenth of full scale.
					ts.from = gameObject.transform.localScale;
					ts.Reset();
					ts.to = new Vector3(0.1f, 0.1f, 0.1f);
					ts.Play(true);
				}
			}
		}
	}
}
