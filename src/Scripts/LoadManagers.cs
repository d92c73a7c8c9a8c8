using UnityEngine;

public class LoadManagers : MonoBehaviour
{
    
	// Use this for initialization
	void Awake ()
	{
		
	}
    
	// Update is called once per frame
	void Update ()
	{
		// Retried every frame until Initialized is true, and only once the instance and its
		// gameObject exist.
		if (!Kiip.Initialized && Kiip.instance != null && Kiip.instance.gameObject != null) {
			Kiip.Initialize ("YOUR_KIIP_APP_KEY", "YOUR_KIIP_APP_SECRET");
		}
	}
}
