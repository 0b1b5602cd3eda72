/*
 * Shows one character's name and twelve move descriptions (primary, alt and defense moves; tap or
 * hold; ground or air), all copied from the info that CharacterBuilder.instance returns for a
 * character key. The panel is shown and hidden by switching its own GameObject on and off.
 */
using UnityEngine;
using UnityEngine.UI;


public class MoveListWidget : MonoBehaviour {

	public Text CharacterName;

	/// <summary>
	/// ChangeCharacterDisplay writes to every Text field on a successful lookup, so each one needs
	/// a reference before it is called.
	/// </summary>
	public Text PrimaryTapMoveDesc;
	public Text PrimaryHoldMoveDesc;
	public Text PrimaryTapAirMoveDesc;
	public Text PrimaryHoldAirMoveDesc;
	public Text AltTapMoveDesc;
	public Text AltHoldMoveDesc;
	public Text AltTapAirMoveDesc;
	public Text AltHoldAirMoveDesc;
	public Text DefenseTapMoveDesc;
	public Text DefenseHoldMoveDesc;
	public Text DefenseTapAirMoveDesc;
	public Text DefenseHoldAirMoveDesc;


	public void OpenDisplay() {
		gameObject.SetActive( true );
	}


	public void CloseDisplay() {
		gameObject.SetActive( false );
	}


	/*
	 * We don't actually use the combat notation. We bring up the values associated with each move.
	 */
	public void ChangeCharacterDisplay(string character) {

		// The lookup goes through the CharacterBuilder singleton, which must already exist when
		// this runs.
		TaldetoCharacterInfos characterInfo = CharacterBuilder.instance.GetCharacterInfos( character );

		if ( characterInfo != null ) {
			CharacterName.text = characterInfo.CharacterName;

			PrimaryTapMoveDesc.text = characterInfo.PrimaryTapMoveDesc;
			PrimaryHoldMoveDesc.text = characterInfo.PrimaryHoldMoveDesc;
			PrimaryTapAirMoveDesc.text = characterInfo.PrimaryTapAirMoveDesc;
			PrimaryHoldAirMoveDesc.text = characterInfo.PrimaryHoldAirMoveDesc;
			AltTapMoveDesc.text = characterInfo.AltTapMoveDesc;
			AltHoldMoveDesc.text = characterInfo.AltHoldMoveDesc;
			AltTapAirMoveDesc.text = characterInfo.AltTapAirMoveDesc;
			AltHoldAirMoveDesc.text = characterInfo.AltHoldAirMoveDesc;
			DefenseTapMoveDesc.text = characterInfo.DefenseTapMoveDesc;
			DefenseHoldMoveDesc.text = characterInfo.DefenseHoldMoveDesc;
			DefenseTapAirMoveDesc.text = characterInfo.DefenseTapAirMoveDesc;
			DefenseHoldAirMoveDesc.text = characterInfo.DefenseHoldAirMoveDesc;
		} else {
			Debug.LogError( "[MoveListWidget] Character not found: " + character );
		}
	}
}
