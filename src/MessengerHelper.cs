using UnityEngine;

// This class is used so that our message handler
// will be invoked once per scene.
public sealed class MessengerHelper : MonoBehaviour
{
    /// <summary>
    /// DontDestroyOnLoad keeps this object, and its OnDisable hook, alive across scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Clean up the message handler so that we don't break
    // messaging for the next level that's loaded.
    public void OnDisable()
    {
        Messenger.Cleanup();
    }
}
