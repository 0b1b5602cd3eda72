// Stand-in for the Google Mobile Ads plugin's GoogleMobileAds.Api AdRequest, AdFailedToLoadEventArgs
// and CustomNativeEventArgs: only the types the IAdLoaderClient declaration in
// src/LordeNor/Declarations.cs names. Compile only.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class CustomNativeEventArgs : EventArgs
	{
	}
}
