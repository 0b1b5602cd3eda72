using UnityEngine;

public class MultiplayerControllerBuilder : MonoBehaviour {

	void Awake ()
    {
        // Attaches the Android native implementation on every platform, on this same GameObject.
        MultiplayerController built = gameObject.AddComponent<MultiplayerControllerAndroidNative>();
    }
	
}
