// Stand-in for EasyTween: opens and closes a UI object with a tween. No animation here: opening
// activates the target at once and closing deactivates it, so "open" is the target being active.
using UnityEngine;

public class EasyTween : MonoBehaviour
{
	/// <summary>The object opened and closed (a RectTransform in Unity); this object if unset.</summary>
	public Transform rectTransform;

	GameObject Target
	{
		get { return rectTransform != null ? rectTransform.gameObject : gameObject; }
	}

	/// <summary>Opens a closed target (activates it) or closes an open one (deactivates it).</summary>
	public void OpenCloseObjectAnimation()
	{
		GameObject target = Target;
		target.SetActive(!target.activeSelf);
	}

	public bool IsObjectOpened()
	{
		return Target.activeSelf;
	}
}
