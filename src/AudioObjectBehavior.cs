/*
 * Plays its clip once if audio is enabled, then destroys itself half a second after the clip ends.
 */
using UnityEngine;

public class AudioObjectBehavior : MonoBehaviour {

	void Start () {
        PlaySound();
    }

    void PlaySound() {
        if (GameManager.AudioStatus) {
            audio.Play();
        }
        Destroy(gameObject, audio.clip.length + 0.5f);
    }
}
