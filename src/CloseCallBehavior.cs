/*
 * Rewards a near miss: when the player or a bomb helper triggers this zone, it plays a particle
 * burst, broadcasts a coin score change and a close-call count of one, and spawns a sound object.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

public class CloseCallBehavior : MonoBehaviour {
	public GameObject closeCallEffect;
	public GameObject soundEffectPrefab;
	private ParticleSystem closeCallEffectParticles;
	public int coins = 5;
	
	// Use this for initialization
	void Start () {
		if (closeCallEffect != null){
			closeCallEffectParticles = closeCallEffect.GetComponent<ParticleSystem>();
		}
	}
	
	IEnumerator PlayAudio(){
		if(soundEffectPrefab != null){
			Instantiate(soundEffectPrefab);
		}
		yield return 0;
	}
	
	public void HandleTrigger(Collider other){
		if(other.gameObject.tag == "Player" ||
		    other.gameObject.tag == "PlayerHelper - Bombs"){
			// The particles' isPlaying flag works as a cooldown, so one burst pays out once; with
			// no particle system no reward is given.
			if(closeCallEffectParticles != null){
				if(!closeCallEffectParticles.isPlaying){
					closeCallEffectParticles.Play();
					Messenger.Broadcast<int>("ScoreChange", coins);
					Messenger.Broadcast<int>("CloseCallChange", 1);
					
					StartCoroutine(PlayAudio());
				}
			}
		}
	}
}
