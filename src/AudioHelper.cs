/*
 * Holds the string keys that code passes to AudioController.Play for button clicks, popups, panel
 * swooshes and crowd reactions, so callers use a named field instead of repeating a literal. The
 * fields are public static and not readonly, so any code can reassign a key at runtime, and every
 * later Play call that reads that field gets the new value.
 */
using UnityEngine;

public static class AudioHelper{
	//Button pressed sounds
    public static string ExaggeratedPrimaryButton = "UI_menuclick_exaggeratedprimary";
    public static string PrimaryButton = "UI_menuclick_primarybeep";
    public static string SecondaryButton = "UI_menuclick_secondarybeep";
    public static string BaseSelectButton = "UI_menuclick_basebutton";
    public static string Error = "UI_menuclick_error";
    public static string Back = "UI_menuclick_back";
    public static string Toggle = "UI_menuclick_onoff";
	public static string SignInComplete = "UI_menuclick_signedIn";
	public static string SuccessCallback = "UI_menuclick_SuccessCallback";
	public static string Confirm = "UI_menuclick_confirm";
	public static string SelectItemInList = "UI_menuclick_selectItem";
	public static string Purchase = "UI_menuclick_purchase";

    //Open/popup sounds for ui objects
	public static string UIPopup = "UI_popup_open";
	public static string ExtendSwooshIn = "UI_extendpanel_in";
	public static string ExtendSwooshOut = "UI_extendpanel_out";

    //crowd sounds

    public static string CrowdSelfKO = "SelfKOBoo";
    public static string CrowdGoodHit = "CrowdGoodHit";
    public static string CrowdKOCheer = "KnockoutCheer";
	public static string CrowdHitOK = "OKHitCheer";
	public static string CrowdGeneral = "CrowdGeneral";

}
