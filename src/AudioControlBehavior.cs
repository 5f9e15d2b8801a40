/*
 * Keeps a clickable audio toggle in step with the audio status sent over Messenger, and swaps the
 * icon sprite when a status arrives.
 */
using UnityEngine;

public class AudioControlBehavior : MonoBehaviour {
	
    public UISprite audioIcon;
    bool audioIsOn = true;
	void Awake(){
		Messenger.AddListener<bool>("AudioStatus", OnAudioStatus);
    }

    void Start() {
        Messenger.Broadcast("RequestAudioStatus");
    }

    void OnAudioStatus(bool argStatus) {
        audioIsOn = argStatus;
        if (audioIcon != null) {
            if (audioIsOn) {
                audioIcon.spriteName = "AudioOn";
            } else {
                audioIcon.spriteName = "AudioOff";
            }
        }
    } 
	/// <summary>
	/// The icon is not changed here; it updates only when OnAudioStatus receives a status.
	/// </summary>
	void OnClick () {
        audioIsOn = !audioIsOn;
        Messenger.Broadcast<bool>("UpdateAudioStatus", audioIsOn);
    }
}
