using UnityEngine;
using System.Collections.Generic;

/*
 * 
 * Controls and keeps track of tutorial objects and process.
 * 
 */

public class TutorialGameController : MonoBehaviour
{
	/// <summary>
	/// Completes the tutorial.
	/// </summary>
	public void TutorialComplete()
	{
		//Set Preference
		SettingsPreferences.SetPlayerPrefBool("isTutorialComplete", true);

		//Set PlayFab User Title Data
		if (LordeNorUserAccount.Instance.IsAuthenticated())
		{
			// Also stores the flag on the PlayFab account when signed in; the local preference is
			// always set.
			Dictionary<string, string> userData = new Dictionary<string, string>();
			userData.Add(LordeNorUserAccount.PLAYFAB_ISTUTORIALCOMPLETE, System.Convert.ToString(true));

			LordeNorUserAccount.Instance.UpdatePlayerData(userData);
		}
	}

}
