/*
 * Drives a loading indicator: each public call sets the shared IsLoadingLocal flag and two
 * Animator bools, then toggles the optional EasyTween only when its opened state disagrees with
 * the flag, so repeated calls don't reopen or reclose it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIcon : MonoBehaviour {

	/// <summary>
	/// Animator parameter names; they must match bool parameters on the assigned controller.
	/// </summary>
	public static string IS_LOADING = "isloading";
	public static string IS_BEATINGANIM = "isbeating";

	[SerializeField]public Animator animator;

	private bool IsLoadingLocal = false;

	public EasyTween TweenEffector;

	public void IsLoading(){

		gameObject.SetActive (true);

		IsLoadingLocal = true;

		animator.SetBool(IS_LOADING, true);
		animator.SetBool(IS_BEATINGANIM, false);

		// Toggles only when IsObjectOpened() differs from the flag, which was just set true.
		if (TweenEffector != null && IsLoadingLocal != TweenEffector.IsObjectOpened ()) {
			TweenEffector.OpenCloseObjectAnimation ();
		}
	}

	public void PlayBeatingAnimation(){

		gameObject.SetActive (true);

		IsLoadingLocal = true;

		animator.SetBool(IS_LOADING, false);
		animator.SetBool(IS_BEATINGANIM, true);

		if (TweenEffector != null && IsLoadingLocal != TweenEffector.IsObjectOpened ()) {
			TweenEffector.OpenCloseObjectAnimation ();
		}
	}



	/// <summary>
	/// Leaves the GameObject active; with the flag now false, the tween is toggled only if it
	/// reports being opened.
	/// </summary>
	public void StopLoading(){
		IsLoadingLocal = false;
		animator.SetBool(IS_LOADING, false);
		animator.SetBool(IS_BEATINGANIM, false);

		if (TweenEffector != null && IsLoadingLocal != TweenEffector.IsObjectOpened ()) {
			TweenEffector.OpenCloseObjectAnimation ();
		}
	}

	public bool GetIsLoading(){
		return IsLoadingLocal;
	}
}
