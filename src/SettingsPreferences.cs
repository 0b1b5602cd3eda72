using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Saves/Loads game settings to and from disk.
/// </summary>
public static class SettingsPreferences
{
	private static bool isSFXOn = true;
	private static bool isMusicOn = true;
	private static string language;

	public static List<SettingsChangedObserver> preferenceObservers = new List<SettingsChangedObserver>();

	/*
	 *  Generic Setters & Getters for PlayerPrefs
	 */

	public static void SetPlayerPrefBool(string key, bool state)
	{
		if (state)
		{
			PlayerPrefs.SetInt(key, 1);
		}
		else
		{
			PlayerPrefs.SetInt(key, 0);
		}
	}

	public static bool GetPlayerPrefBool(string key)
	{
		// A missing key reads as 0, so unset flags return false.
		int stateNum = PlayerPrefs.GetInt(key);

		// Only exactly 1 counts as true; any other stored number is false.
		if (stateNum == 1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public static void SetPlayerPrefFloat(string key, float state)
	{
		PlayerPrefs.SetFloat(key, state);
	}

	public static float GetPlayerPrefFloat(string key)
	{
		// A missing key returns 0.
		return PlayerPrefs.GetFloat(key);
	}

	public static void SetPlayerPrefInt(string key, int state)
	{
		PlayerPrefs.SetInt(key, state);
	}

	public static int GetPlayerPrefInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	/*
	 * SFX Player Preference Settings
	 */

	public static bool SFXOn
	{
		get { return isSFXOn; }
		// Muting works by setting the SFX category volume to 0 and back to full, then notifying
		// observers.
		set {   isSFXOn = value;

				// Use volume for audio control, may want to revert back to Mute if
				// the platform has an issue controling Unity Volume.
				if (isSFXOn == false)
				{
					AudioController.SetCategoryVolume("SFX", 0.0f);
				}
				else
				{
					AudioController.SetCategoryVolume("SFX", 1.0f);
				}
				NotifySettingsUpdate();
	}
	}

	/*
	 * Music Player Preferences Settings
	 */

	public static bool MusicOn
	{
		get {return isMusicOn;}
		// Same volume-based toggle for the Music category; observers are notified on every set,
		// even when nothing changes.
		set { 
				isMusicOn = value;

				// Use volume for audio control, may want to revert back to Mute if
				// the platform has an issue controling Unity Volume.
				if (isMusicOn == false)
				{
					AudioController.SetCategoryVolume("Music", 0.0f);
				}
				else
				{
					AudioController.SetCategoryVolume("Music", 1.0f);
				}
				NotifySettingsUpdate();
		 }
	}

	public static string Language
	{
		// Only held in memory, not saved to PlayerPrefs, so it is null until set.
		get { return language; }
		set { language = value; }
	}

	/*
	* Settings Changed Observer Code
	*/

	public static void RegistersettingsUpdateObserver(SettingsChangedObserver observer)
	{
		SettingsPreferences.preferenceObservers.Add(observer);
	}

	/// <summary>
	/// An observer must not register or unregister from OnSettingsUpdate, since changing the list
	/// during the foreach throws.
	/// </summary>
	public static void NotifySettingsUpdate()
	{
		//Go through and update all observer values
		foreach (SettingsChangedObserver observer in preferenceObservers)
		{
			observer.OnSettingsUpdate();
		}
	}

	public static void UnRegisterSettingsUpdateObserver(SettingsChangedObserver observer)
	{
		// Removes only the first matching entry if the same observer was added twice.
		SettingsPreferences.preferenceObservers.Remove(observer);
	}
}
