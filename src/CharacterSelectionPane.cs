using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionPane : MonoBehaviour
{
	// Character Selection Panel
	public GameObject	CharacterCustomToggleGroup;
	public GameObject	CharacterSelectionContentContainer;

	private ToggleGroup					CharacterSelectToggleGroup;

	// Character Custom Panel
	private LordeNorPlayer			player;

	public LordeNorPlayer				playerSelectedForCharacterSelection;
	[HideInInspector]
	public List<Toggle>					ToggleForCharacterSelection;	// One toggle for each character
	public List<Toggle>					ToggleForCharacters;			// One toggle for each player we need the character to be customized for

	public int							currentCellSelected = -1;
	public int							currentDataViewSelected = -1;

	//Multiplayer support
	public List<GameObject>				PlayerOverviews = new List<GameObject>(); // List with player overviews for multiplayer
	public ToggleGroup					PlayerNameSelectionGroup;
	public GameObject					PlayerNameSelectionContainer;
	private List<GameObject>			PlayerNameToggles;
	public GameObject					PlayerNamePrefab;

	public Button						playButton;

	public Text							PreGameStateInformationText;

	public GameObject					CharacterSelectView;

	//Scroller
	private List<EnhancedGeneralScrollerData> _data;
	public GameObject ScrollablePrefab;

	public MoveListWidget moveListDisplay;

	public void InitPanel(LordeNorPlayer player)
	{
		ShowPanel();

		if (PreGameStateInformationText != null)
		{
			PreGameStateInformationText.text = "Select player";
		}
		
		playButton.interactable = true;

		_data = new List<EnhancedGeneralScrollerData>();

		PlayerSelectedForCharacterSelectChanged(player);
		
		this.player = player;
		// Populate the toggle groups for the players and the characters

		PopulateCharacterNameToggleGroup();
		PopulateCharacterSelectionToggleGroup();

		// Ensure the layout is correct
		Canvas.ForceUpdateCanvases();
	}
	
	/*
	 * Creates a Toggle for every player and places it
	 * in the top row of the screens where you want to customize a player. 
	 */
	void PopulateCharacterNameToggleGroup()
	{
		ToggleForCharacters = new List<Toggle>(0);
		Toggle PrevPlayerSelectedToggle = null;

		foreach (KeyValuePair<GameObject, LordeNorPlayer> p in GameController.players)
		{
			GameObject newToggle = Instantiate(PlayerNamePrefab);
			newToggle.transform.SetParent(PlayerNameSelectionContainer.transform);
			newToggle.transform.SetAsLastSibling();
			newToggle.GetComponent<Toggle>().group = PlayerNameSelectionGroup;
			
			ToggleForCharacters.Add(newToggle.GetComponent<Toggle>());
			newToggle.GetComponent<LordeNorPlayerUI>().RegisterPlayerWithUI(p.Value);

			newToggle.name = p.Value.UserAccount_NetworkName;
			newToggle.GetComponent<EnhancedPlayerNameToggle>().RegisterCharacterSelectionPane(this);
			newToggle.GetComponent<Toggle>().isOn = false;

			if (p.Value == player)
			{
				PrevPlayerSelectedToggle = newToggle.GetComponent<Toggle>();
			}

			newToggle.transform.localScale = new Vector3(1, 1, 1);

			//Disable all toggles for players other than self, since we can't change them
			if (GameController.isOnlineMultiplayer && p.Value != player)
			{
				newToggle.GetComponent<Toggle>().interactable = false;
			}
		}

		if (CharacterCustomToggleGroup == null)
		{
			Debug.Log("CustomizeChamptionsController::PopulateCharacterSelectionToggleGroup(), no toggle group game object found.");
		}
		else
		{
			CharacterSelectToggleGroup = CharacterCustomToggleGroup.GetComponent<ToggleGroup>();
			if (CharacterSelectToggleGroup == null)
			{
				Debug.Log("CustomizeChamptionsController::PopulateCharacterSelectionToggleGroup(), no toggle group found on game object.");
			}
		}

		if(PrevPlayerSelectedToggle != null)
			PrevPlayerSelectedToggle.isOn = true;
	}

	/*
	 * Creates a Toggle for every character and places it in the bottom
	 * row where you customize characters. 
	 */
	void PopulateCharacterSelectionToggleGroup()
	{
		if (CharacterCustomToggleGroup == null)
		{
			Debug.Log("CustomizeChamptionsController::PopulateCharacterSelectionToggleGroup(), no toggle group game object found.");		
		}
		else
		{
			CharacterSelectToggleGroup = CharacterCustomToggleGroup.GetComponent<ToggleGroup>();
			if (CharacterSelectToggleGroup == null)
			{
				Debug.Log("CustomizeChamptionsController::PopulateCharacterSelectionToggleGroup(), no toggle group found on game object.");
			}
		}

		List<TaldetoCharacterInfos> Characters = CharacterBuilder.instance.ScriptRef.characterInfos;
		ToggleForCharacterSelection = new List<Toggle>();

		#region Add Toggles To Scrollable Container
		//1.) Obtain every character class.
		foreach (TaldetoCharacterInfos character in Characters)
		{
			if (character.ToggleIcon != null)
			{
				bool isLocked = false;

				#if !UNITY_WEBGL
				isLocked = character.IsLocked;
				#endif
				
				EnhancedGeneralScrollerData scrollData = new EnhancedGeneralScrollerData() { Icon = character.ToggleIcon, ID = character.CharacterName, IsLocked = isLocked, characterInfo = character };
				#region Instantiate
				//2.) For every character instantiate.
				GameObject newToggle = Instantiate(ScrollablePrefab);
				EnhancedCharacterSelectCell cell = newToggle.GetComponent<EnhancedCharacterSelectCell>();
				cell.SetData(scrollData);

				cell.masterPane = this;

				newToggle.name = scrollData.ID;
				cell.moveListDisplay = moveListDisplay;

				//3.) Setup values and move them into scrollable list.
				newToggle.transform.SetParent(CharacterSelectionContentContainer.transform);
				newToggle.transform.SetAsLastSibling();

				Toggle t = newToggle.GetComponent<Toggle>();
				t.group = CharacterSelectToggleGroup;
				t.onValueChanged.AddListener(cell.OnToggleCharacterChanged);
				t.interactable = !isLocked;
				ToggleForCharacterSelection.Add(t);
				#endregion
				
				Debug.Log("[CharacterSelectionPane] Adding character toggle for: " + character.CharacterName);

				t.transform.localScale = new Vector3(1, 1, 1);

				//Select the player's character (the default one until another is chosen)
				if (player.gameCharacterPrefabNameNextSpawn == character.CharacterName)
				{
					newToggle.GetComponent<Toggle>().isOn = true;
				}
				else
				{
					newToggle.GetComponent<Toggle>().isOn = false;
				}
			}
			else
			{
				Debug.Log("CustomizeChampionsController::PopulateCharacterSelection(), cannot find toggle for character: " + character.CharacterName);
			}
		}
		#endregion
	}

	/*
	 * Select the toggle of the character chosen
	 * for the newly selected player.
	 */
	public void PlayerSelectedForCharacterSelectChanged(LordeNorPlayer SelPlayer)
	{
		playerSelectedForCharacterSelection = SelPlayer;

		if (ToggleForCharacterSelection == null)
		{
			// Haven't been populated. We're probably in the middle of a back operation.
			// Just return out.
			return;
		}
		
		// Turn on the toggle matching the player's character
		foreach(Toggle t in ToggleForCharacterSelection)
		{
			Debug.Log("[CharacterSelectionPane] Changing players, character selected...." + playerSelectedForCharacterSelection.gameCharacterPrefabNameNextSpawn);
			
			if(playerSelectedForCharacterSelection.gameCharacterPrefabNameNextSpawn == t.name)
				t.isOn = true;
		}
	}

	public void OnCharacterSelected()
	{
		// This gets called when the play button is clicked
		AudioController.Play(AudioHelper.SecondaryButton);

		if (GameController.isOnlineMultiplayer)
		{
			if (PreGameStateInformationText != null)
			{
				PreGameStateInformationText.text = "Waiting for other players...";
			}
		}

		playButton.interactable = false;
		player.LocalCharacterSelectedOK();
	}

	#region UIControls
	public void ShowPanel()
	{
		CharacterSelectView.SetActive(true);
		this.gameObject.SetActive(true);
	}

	public void HidePanel()
	{
		CharacterSelectView.SetActive(false);
		this.gameObject.SetActive(false);
	}

	public void StartGameStatus(string gameStatus)
	{
		if (PreGameStateInformationText != null)
		{
			PreGameStateInformationText.text = gameStatus;
		}
	}
	#endregion
}
