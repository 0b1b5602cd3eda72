using UnityEngine;

public class MultiplayerControllerBuilder : MonoBehaviour {

	void Awake ()
    {
        // Builds the Android native implementation on every platform; the controller is a plain
        // class, so it lives in MultiplayerController.Instance and not on this GameObject.
        MultiplayerController built = MultiplayerController.Instance;
    }
	
}
