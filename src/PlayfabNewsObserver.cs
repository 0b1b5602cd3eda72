/*
 * Callback contract for objects told about title news updates.
 */
using UnityEngine;

public interface PlayfabNewsObserver
{
	void OnTitleNewsUpdate();
}
