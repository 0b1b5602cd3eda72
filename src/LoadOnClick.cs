using UnityEngine;
using UnityEngine.UI;

public class LoadOnClick : MonoBehaviour
{
	// loads a scene on click,
	public void LoadScene(int level)
	{
		// The level is a build settings scene index, not a scene name.
		Application.LoadLevel(level);
	}
}
