using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class BackgroundMusic : MonoBehaviour {
    static BackgroundMusic instance = null;

    public static BackgroundMusic Instance {
        get {
            return instance;
        }
    }

    void Awake () {
		// Singleton pattern at the start of each scene's background music object.
		if (instance != null && instance != this)
		{
			Destroy (gameObject);
			return;
		}
		instance = this;
		// Only the first instance survives and persists across scene loads, so music continues
		// between scenes.
		DontDestroyOnLoad(gameObject);
	}
}
