/*
 * Shows health on a slider as a fraction of maximum health, and changes the scale tween target
 * when health is low.
 */
using UnityEngine;

public class UpdateHealthGui : MonoBehaviour {

	private UISlider healthBar;
	private float health = 100;
	private float maxHealth = 100;
	float animateThreshold = 25;
	
	private TweenScale healthBarTween;
	// Use this for initialization
	void Start () {
		healthBar = gameObject.GetComponent<UISlider>();
		healthBarTween = gameObject.GetComponent<TweenScale>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void Awake() {
		Messenger.AddListener("Health", (Callback<float>)OnHealthChange);
		Messenger.AddListener("MaxHealth", (Callback<float>)OnMaxHealthChange);
	}
	
	void OnMaxHealthChange(float argChange) {
		maxHealth = argChange;
		// Low means below a quarter of the max: a max of 200 gives a threshold of 50, and health
		// 40 then sets the tween target to 0.75 on x.
		animateThreshold = maxHealth * 0.25f;
	}
	
	void OnHealthChange(float argChange) {
		if(argChange < animateThreshold) {
			healthBarTween.to = new Vector3(0.75f, 1, 1);
		}else{
			healthBarTween.to = Vector3.one;
		}
		health = argChange;
		healthBar.sliderValue = health / maxHealth;
	}
}
