/*
 * Drives the champion customization screen. Every fighter that has a toggle icon is listed as a
 * toggle cell. Picking a locked fighter tries to buy it, and picking an unlocked one opens a panel
 * that builds skin buttons and spawns a preview model at a scene spot. The skin, taunt, intro and
 * victory choices and the last picked asset sit in public fields; the option toggles write them,
 * and the accept button either spends credits on them or saves them through CharacterBuilder.
 * Start adds the language, account and per-fighter subscriptions, and OnDestroy removes them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SmartLocalization;
using System;
using TMPro;
using Random = UnityEngine.Random;



public class CustomizeChampionsController : MonoBehaviour, PlayerBasicDataUpdateObserver, CharacterInfoUpdated
{
    /// <summary>
    /// Parent of the fighter cells. It must carry a ToggleGroup, or the list is not built at all
    /// and only a log line is written.
    /// </summary>
    public GameObject CharacterCustomToggleGroup = null;

    public Text TotalUserCredits;

    public GameObject CharacterSelectionScrollable;
    public GameObject CharacterCustomizeExtendedPanel;
    public Text CharacterCustomize_CharacterName;
    public Image Dimmer = null;
    public TextMeshProUGUI UserPlayerName = null;
    /// <summary>
    /// Cell prefab instantiated once per listed fighter. It needs EnhancedCharacterSelectCell and
    /// Toggle components, because both are fetched and used without checks.
    /// </summary>
    public GameObject ScrollablePrefab;
    public MoveListWidget moveListDisplay = null;
    public GameObject HeaderContainer = null;
    public GameObject FooterContainer = null;


    // This si the current character that is spawned on the Spot in the scene
    private GameObject SpawnedPlayerPreviewCharacter = null;
    /// <summary>
    /// Only its position is read, as the point where the preview fighter is spawned.
    /// </summary>
    public GameObject SpawnLocationForCharacterPreview = null;
    // Character the player is customizing right now
    [HideInInspector] public TaldetoCharacterInfos CurrentCharacterEditing = null;
    // Skin selected for the current character the player is editing
    [HideInInspector] public string CurrentSkinSelected = null;
    // Taunt for the current character the player is editing
    [HideInInspector] public string CurrentTauntSelected = null;
    // Intro for the current character the player is editing
    [HideInInspector] public string CurrentIntroSelected = null;
    // Victory pose for the current character the player is editing
    [HideInInspector] public string CUrrentVictorySelected = null;

    public Text OptionsPanelHeader = null;
    /// <summary>
    /// OptionsPanel and OptionsOverviewPanel are switched together, so while one is shown the other
    /// is hidden.
    /// </summary>
    public GameObject OptionsPanel;
    public GameObject OptionsOverviewPanel;

    public GameObject SkinsOptionPanel;
    public GameObject SkinsOptionContentHolder;
    public GameObject TauntsOptionPanel;
    public GameObject TauntsOptionContentHolder;
    public GameObject IntroOptionPanel;
    public GameObject IntroOptionContentHolder;
    public GameObject VictoryOptionPanel;
    public GameObject VictoryOptionContentHolder;

    public Text SkinsPrefText;
    public Text TauntsPrefText;
    public Text IntrosPrefText;
    public Text VictoryPrefText;

    public Text TextSkinsButton;
    public Text TextTauntsButton;
    public Text TextIntrosButton;
    public Text TextVictoryPoseButton;
    /// <summary>
    /// Option button prefab. SkinsOpened needs Toggle and TaldetoCustomAssetToggle components on
    /// each instance.
    /// </summary>
    public GameObject CustomizeContentButton;

    public GameObject PurchaseIcon;
    public Text CostOnIcon;
    public GameObject SavePreferenceIcon;
    public Button PurchaseOKButton;

    /// <summary>
    /// Written by the taunt, intro and victory toggle handlers from the chosen button's
    /// TaldetoCustomAssetToggle. OptionsAcceptButtonPressed and TryPurchaseAsset dereference it, so
    /// an option must be picked before either runs.
    /// </summary>
    [HideInInspector] public TaldetoCustomAssetWrapper lastSelectedAsset;


    // Use this for initialization
    void Start()
    {

        // Register the Localization Delegate.
        if (LanguageManager.Instance != null)
        {
            // The overload that takes the manager is the one that fits the event, so a language
            // switch relabels the buttons; the direct call sets the labels for the language
            // already active.
            LanguageManager.Instance.OnChangeLanguage += UpdateUIText;
            UpdateUIText();
        }

        PopulateCharacterSelectionToggleGroup();

        // From here on, OnPlayerBasicDataNotification refreshes the name and credit labels
        // whenever account data changes.
        LordeNorUserAccount.Instance.RegisterBasicDataListener(this);
        foreach (TaldetoCharacterInfos character in CharacterBuilder.instance.ScriptRef.characterInfos)
        {
            // Subscribing to every fighter means a change on any one of them rebuilds the whole
            // list through CharacterInfoUpdated.
            character.CharacterInfoUpdatedListener.Add(this);
        }

        CharacterCustomizeExtendedPanel.SetActive(false);

        AudioController.PlayMusicPlaylist("IdleMusic");
    }

    public void OnDestroy()
    {
        // Undoes each subscription made in Start, so fighters and the account stop calling back
        // into a destroyed controller.
        if (LanguageManager.Instance != null)
        {
            LanguageManager.Instance.OnChangeLanguage -= UpdateUIText;
        }

        LordeNorUserAccount.Instance.UnRegisterBasicDataListener(this);
        foreach (TaldetoCharacterInfos character in CharacterBuilder.instance.ScriptRef.characterInfos)
        {
            character.CharacterInfoUpdatedListener.Remove(this);
        }
    }

    // A fighter was unlocked: the list is rebuilt to show it.
    public void CharacterInfoUpdated()
    {
        PopulateCharacterSelectionToggleGroup();
    }

    public void GoBackPressed()
    {
        AudioController.Play(AudioHelper.Back);
        SceneManager.LoadScene("MainMenu");
    }


    public void OnPlayerBasicDataNotification()
    {
        // Either label may be left unassigned in the scene; only assigned ones are updated.
        if (UserPlayerName != null)
        {
            UserPlayerName.SetText(LordeNorUserAccount.Instance.GetPlayerDisplayName());
        }

        if (TotalUserCredits != null)
        {
            TotalUserCredits.text = LordeNorUserAccount.Instance.GetPlayerCreditValue().ToString();
        }
    }

    // Go to all of the character data and poopulate the toggle list so players have
    // access to everything in the game.
    private void PopulateCharacterSelectionToggleGroup()
    {
        if (CharacterCustomToggleGroup == null)
        {
            Debug.Log("CustomizeChamptionsController::PopulateCharacterSelectionToggleGroup(), no toggle group game object found.");
            return;
        }

        ToggleGroup toggleGroup = CharacterCustomToggleGroup.GetComponent<ToggleGroup>();
        if (toggleGroup == null)
        {
            Debug.Log("CustomizeChamptionsController::PopulateCharacterSelectionToggleGroup(), no toggle group found on game object.");
            return;
        }

        // Destroy only takes effect at the end of the frame, so childCount does not shrink during
        // this loop and walking by index reaches every old cell. Until then, the old cells still
        // sit beside the new ones added below.
        for (int i = 0; i < CharacterCustomToggleGroup.transform.childCount; i++)
        {
            Destroy(CharacterCustomToggleGroup.transform.GetChild(i).gameObject);
        }

        List<TaldetoCharacterInfos> allCharacters = CharacterBuilder.instance.ScriptRef.characterInfos;

        Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);

        // Instnatiate a character toggle prefab for all characters in 
        foreach (TaldetoCharacterInfos character in allCharacters)
        {
            // Fighters without a ToggleIcon get no cell and cannot be chosen on this screen.
            if (character.ToggleIcon != null)
            {
                EnhancedGeneralScrollerData data = new EnhancedGeneralScrollerData()
                {
                    Icon = character.ToggleIcon,
                    ID = character.CharacterName,
                    IsLocked = character.IsLocked,
                    Cost = character.CharacterCost,
                    characterInfo = character
                };

                GameObject obj = Instantiate(ScrollablePrefab);
                obj.name = character.CharacterUniqueID;

                EnhancedCharacterSelectCell enhancedScrollCellView = obj.GetComponent<EnhancedCharacterSelectCell>();
                enhancedScrollCellView.SetData(data);
                // The final name is the fighter name, not the unique ID set above.
                // OnToggleCharacterChanged depends on this, because it reads the clicked object's
                // name and looks the fighter up by it.
                obj.name = data.ID;

                enhancedScrollCellView.moveListDisplay = moveListDisplay;

                obj.transform.SetParent(CharacterCustomToggleGroup.transform);
                obj.transform.SetAsLastSibling();

                // Get the toggle.
                Toggle toggle = obj.GetComponent<Toggle>();
                toggle.group = toggleGroup;
                // Every cell shares one handler, which tells fighters apart only by the selected
                // object's name.
                toggle.onValueChanged.AddListener(OnToggleCharacterChanged);

                Debug.Log("[CharacterSelectionPane] Adding character toggle for: " + character.CharacterName);

                toggle.transform.localScale = scale;

            }
            else
            {
                Debug.Log("CustomizeChampionsController::PopulateCharacterSelection(), cannot find toggle for character: " + character.CharacterName);
            }
        }
    }

    /// <summary>
    /// Toggles fire when turned off as well as on, and only the one turned on is handled. The
    /// fighter is found through the EventSystem's selected object, so the toggle that changed must
    /// also be the selected one.
    /// </summary>
    private void OnToggleCharacterChanged(bool arg)
    {
        if (arg)
        {
            AudioController.Play(AudioHelper.BaseSelectButton);

            string char_name = (EventSystem.current.currentSelectedGameObject.name);
            CurrentCharacterEditing = CharacterBuilder.instance.GetCharacterInfos(char_name);

            // A locked fighter only gets a purchase attempt and the panel stays closed;
            // CurrentCharacterEditing still keeps the looked-up fighter.
            if (CurrentCharacterEditing.IsLocked)
            {
                TryPurchaseCharacter();
            }
            else
            {
                OpenCharacterCustomizeExtendPanel(char_name);
            }

        }
    }


    /// <summary>
    /// CurrentCharacterEditing must already hold the fighter named by the argument. SkinsOpened and
    /// the preview read that field; charInfos here is used only for the skin label.
    /// </summary>
    public void OpenCharacterCustomizeExtendPanel(string character)
    {

        TaldetoCharacterInfos charInfos = CharacterBuilder.instance.GetCharacterInfos(character);
        SkinsPrefText.text = charInfos.Preference_SkinName;

        CharacterCustomize_CharacterName.text = character;
        OptionsOverviewPanel.SetActive(true);

        CharacterCustomizeExtendedPanel.SetActive(true);
        CharacterSelectionScrollable.SetActive(false);

        // The footer is hidden while customizing, and CloseCharacterCustomizeExtendPanel shows it
        // again.
        FooterContainer.SetActive(false);

        // SkinsOpened must run before the preview. It sets CurrentSkinSelected, and that value
        // decides which skin the preview model is built with.
        SkinsOpened();

        LoadCharacterPreviewAsync();
    }

    /// <summary>
    /// Clears every per-fighter selection, so the next fighter opened starts over: SkinsOpened
    /// picks either the first skin or the saved one.
    /// </summary>
    public void CloseCharacterCustomizeExtendPanel()
    {
        AudioController.Play(AudioHelper.Back);

        CurrentSkinSelected = null;
        CurrentTauntSelected = null;
        CurrentIntroSelected = null;
        CUrrentVictorySelected = null;
        CurrentCharacterEditing = null;

        CharacterCustomizeExtendedPanel.SetActive(false);
        CharacterSelectionScrollable.SetActive(true);


        HeaderContainer.SetActive(true);
        FooterContainer.SetActive(true);

        RemovePlayerPreview();
    }

    // In order to display the current player correctly within the menu for the custom options, the current player
    // needs to be removed.
    public void RemovePlayerPreview()
    {
        if (SpawnedPlayerPreviewCharacter != null)
        {
            Destroy(SpawnedPlayerPreviewCharacter);
        }
    }

    public void SkinsOpened()
    {
        AudioController.Play(AudioHelper.SecondaryButton);

        OptionsPanelHeader.text = LanguageManager.Instance.GetTextValue("CustChar.Skins");

        // The skins come from the fighter being edited, so CurrentCharacterEditing must not be
        // null here.
        List<TaldetoCustomAssetWrapper> assets = CurrentCharacterEditing.GetSkins();
        int i = 0;

        Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);

        OptionsPanel.SetActive(true);
        OptionsOverviewPanel.SetActive(false);

        SkinsOptionPanel.SetActive(true);
        TauntsOptionPanel.SetActive(false);
        VictoryOptionPanel.SetActive(false);
        IntroOptionPanel.SetActive(false);

        // Instantiate a prefab for all skins.
        foreach (TaldetoCustomAssetWrapper skin in assets)
        {
            GameObject obj = Instantiate(CustomizeContentButton);
            obj.transform.SetParent(SkinsOptionContentHolder.transform);

            Toggle toggle = obj.GetComponent<Toggle>();

            obj.transform.localScale = scale;

            // The button is named after the skin's PlayFab_ID, and that name is what
            // CurrentSkinSelected stores when the button is pre-selected.
            obj.name = skin.PlayFab_ID;

            toggle.group = SkinsOptionContentHolder.GetComponent<ToggleGroup>();

            obj.GetComponent<TaldetoCustomAssetToggle>().champcontrollerInstance = this;

            // The listener is added before isOn is set below, so pre-selecting a button also runs
            // its skin handler.
            toggle.onValueChanged.AddListener(obj.GetComponent<TaldetoCustomAssetToggle>().OnToggleSkinOption);

            obj.GetComponent<TaldetoCustomAssetToggle>().assetRef = skin;

            Debug.Log("[Custmize Champ Controller] Creating skin prefab for: " + skin.PlayFab_ID);

            // A skin is pre-selected when it is first in the list and no skin was chosen yet
            // (null or empty), or when it matches the saved preference. If both apply, the later
            // match wins.
            if ((string.IsNullOrEmpty(CurrentSkinSelected) && i == 0) ||
                (CurrentCharacterEditing.Preference_SkinName == skin.PlayFab_ID))
            {
                // Example: skins A, B and C, with no skin chosen and preference B. At i = 0, A is
                // turned on and CurrentSkinSelected becomes A. Then B matches the preference, is
                // turned on, and the ToggleGroup turns A off, leaving B. Select comes first, so
                // the button is already the EventSystem's selected object when isOn fires its
                // listener.
                toggle.Select();
                toggle.isOn = true;

                CurrentSkinSelected = obj.name;
            }

            i++;
        }
    }

    /// <summary>
    /// Only swaps the visible panel and the header. Unlike SkinsOpened, it builds no buttons here
    /// and leaves the selection fields untouched.
    /// </summary>
    public void TauntsOpened()
    {
        AudioController.Play(AudioHelper.SecondaryButton);

        OptionsPanelHeader.text = LanguageManager.Instance.GetTextValue("CustChar.Taunts");

        OptionsPanel.SetActive(true);
        OptionsOverviewPanel.SetActive(false);

        SkinsOptionPanel.SetActive(false);
        TauntsOptionPanel.SetActive(true);
        VictoryOptionPanel.SetActive(false);
        IntroOptionPanel.SetActive(false);
    }

    /// <summary>
    /// Same panel swap as TauntsOpened, showing the victory panel instead.
    /// </summary>
    public void VictoryOpened()
    {
        AudioController.Play(AudioHelper.SecondaryButton);

        OptionsPanelHeader.text = LanguageManager.Instance.GetTextValue("CustChar.Victories");

        OptionsPanel.SetActive(true);
        OptionsOverviewPanel.SetActive(false);

        SkinsOptionPanel.SetActive(false);
        TauntsOptionPanel.SetActive(false);
        VictoryOptionPanel.SetActive(true);
        IntroOptionPanel.SetActive(false);
    }

    /// <summary>
    /// Same panel swap as TauntsOpened, showing the intro panel instead.
    /// </summary>
    public void IntroOpened()
    {
        AudioController.Play(AudioHelper.SecondaryButton);

        OptionsPanelHeader.text = LanguageManager.Instance.GetTextValue("CustChar.Intros");

        OptionsPanel.SetActive(true);
        OptionsOverviewPanel.SetActive(false);

        SkinsOptionPanel.SetActive(false);
        TauntsOptionPanel.SetActive(false);
        VictoryOptionPanel.SetActive(false);
        IntroOptionPanel.SetActive(true);
    }

    /// <summary>
    /// Empties all four option holders, hides the dimmer and resets the skin label to the saved
    /// preference. It then hands over to CloseCharacterCustomizeExtendPanel, which clears the
    /// selections and returns to the fighter list.
    /// </summary>
    public void CustomizeOptionsClosed()
    {
        AudioController.Play(AudioHelper.Back);
        // Go through all of the prefabs and destroy them to clear out the buttons
        GameObject panelHolder = SkinsOptionContentHolder;

        // Walking by index works because Destroy is deferred to the end of the frame; the same
        // holds for the three loops below.
        for (int i = 0; i < panelHolder.transform.childCount; i++)
        {
            GameObject go = SkinsOptionContentHolder.transform.GetChild(i).gameObject;
            Destroy(go);
        }

        panelHolder = TauntsOptionContentHolder;

        for (int i = 0; i < panelHolder.transform.childCount; i++)
        {
            GameObject go = panelHolder.transform.GetChild(i).gameObject;
            Destroy(go);
        }

        panelHolder = IntroOptionContentHolder;

        for (int i = 0; i < panelHolder.transform.childCount; i++)
        {
            GameObject go = panelHolder.transform.GetChild(i).gameObject;
            Destroy(go);
        }

        panelHolder = VictoryOptionContentHolder;

        for (int i = 0; i < panelHolder.transform.childCount; i++)
        {
            GameObject go = panelHolder.transform.GetChild(i).gameObject;
            Destroy(go);
        }


        Dimmer.gameObject.SetActive(false);

        string currentSkin = CurrentCharacterEditing.Preference_SkinName;
        SkinsPrefText.text = currentSkin;
        CurrentSkinSelected = currentSkin;

        OptionsPanel.SetActive(false);
        OptionsOverviewPanel.SetActive(true);
        CharacterCustomizeExtendedPanel.SetActive(true);

        CloseCharacterCustomizeExtendPanel();

    }

    /// <summary>
    /// Does nothing until an asset has been picked. Example: a locked asset costing 500 with 300
    /// credits shows the purchase icon with "500" and disables the button; with 800 credits the
    /// button is enabled. An unlocked asset shows the save icon and always enables the button.
    /// </summary>
    public void UpdateAssetOptionOKPurchaseButton()
    {
        if (lastSelectedAsset != null)
        {
            if (!lastSelectedAsset.IsUnlocked)
            {
                PurchaseIcon.SetActive(true);
                SavePreferenceIcon.SetActive(false);
                CostOnIcon.text = lastSelectedAsset.Cost.ToString();

                // Cost is cast from ulong to long so it can be compared with the credit balance.
                if (LordeNorUserAccount.Instance.GetPlayerCreditValue() >= (long)lastSelectedAsset.Cost)
                {
                    PurchaseOKButton.interactable = true;
                }
                else
                {
                    PurchaseOKButton.interactable = false;
                }
            }
            else
            {
                PurchaseIcon.SetActive(false);
                SavePreferenceIcon.SetActive(true);
                PurchaseOKButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Stores the selected button's name as the taunt ID and its asset in lastSelectedAsset, then
    /// shows the purchase or save icon. The cost text and the button's interactable state are left
    /// as they were.
    /// </summary>
    public void OnToggleTauntOption(bool arg)
    {
        if (arg)
        {
            AudioController.Play(AudioHelper.SelectItemInList);

            CurrentTauntSelected = EventSystem.current.currentSelectedGameObject.name;

            lastSelectedAsset = EventSystem.current.currentSelectedGameObject.GetComponent<TaldetoCustomAssetToggle>().assetRef;

            if (!lastSelectedAsset.IsUnlocked)
            {
                PurchaseIcon.SetActive(true);
                SavePreferenceIcon.SetActive(false);
            }
            else
            {
                PurchaseIcon.SetActive(false);
                SavePreferenceIcon.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Same steps as OnToggleTauntOption, writing the victory field instead.
    /// </summary>
    public void OnToggleVictoryOption(bool arg)
    {
        if (arg)
        {
            AudioController.Play(AudioHelper.SelectItemInList);

            CUrrentVictorySelected = EventSystem.current.currentSelectedGameObject.name;

            lastSelectedAsset = EventSystem.current.currentSelectedGameObject.GetComponent<TaldetoCustomAssetToggle>().assetRef;

            if (!lastSelectedAsset.IsUnlocked)
            {
                PurchaseIcon.SetActive(true);
                SavePreferenceIcon.SetActive(false);
            }
            else
            {
                PurchaseIcon.SetActive(false);
                SavePreferenceIcon.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Same steps as OnToggleTauntOption, writing the intro field instead.
    /// </summary>
    public void OnToggleIntroOption(bool arg)
    {
        if (arg)
        {
            AudioController.Play(AudioHelper.SelectItemInList);

            CurrentIntroSelected = EventSystem.current.currentSelectedGameObject.name;

            lastSelectedAsset = EventSystem.current.currentSelectedGameObject.GetComponent<TaldetoCustomAssetToggle>().assetRef;

            if (!lastSelectedAsset.IsUnlocked)
            {
                PurchaseIcon.SetActive(true);
                SavePreferenceIcon.SetActive(false);
            }
            else
            {
                PurchaseIcon.SetActive(false);
                SavePreferenceIcon.SetActive(true);
            }
        }
    }

    // This loads up a preview of the character the player is selecting.
    public void LoadCharacterPreviewAsync()
    {
        // First remove the current character preview
        RemovePlayerPreview();

        Debug.Log("Loading player preview...." + CurrentCharacterEditing.CharacterName + ", " + CurrentSkinSelected);

        // The previous model was destroyed just above, so at most one preview is tracked at a
        // time. The new one is built for the fighter being edited with CurrentSkinSelected; the
        // remaining three arguments are empty strings.
        SpawnedPlayerPreviewCharacter = CharacterBuilder.instance.InstantiateCharacter(CurrentCharacterEditing.CharacterName, CurrentSkinSelected, String.Empty, String.Empty, String.Empty);

        LordeNorPlayerMachine fighter = SpawnedPlayerPreviewCharacter.GetComponent<LordeNorPlayerMachine>();

        // The model is placed at the preview spot through its LordeNorGameCharacter, and then its
        // player machine is reset.
        SpawnedPlayerPreviewCharacter.GetComponent<LordeNorGameCharacter>().Spawn(SpawnLocationForCharacterPreview.transform.position);

        fighter.ResetPlayerMachine();
        fighter.currentState = PlayerStates.None;
    }

    /// <summary>
    /// lastSelectedAsset must be set first. A locked asset goes to the purchase path, and an
    /// unlocked one is saved as the preference.
    /// </summary>
    public void OptionsAcceptButtonPressed()
    {
        // Are we confirming a selection or are we buying an option.
        if (!lastSelectedAsset.IsUnlocked)
        {
            TryPurchaseAsset();
        }
        else
        {
            SavePreferencesForCharacter();
        }
    }

    // Save the preferences for the character the player selected
    private void SavePreferencesForCharacter()
    {
        AudioController.Play(AudioHelper.Confirm);
        Debug.Log("Saving Preferences..." + CurrentCharacterEditing + ", " + CurrentSkinSelected);

        // All four selections are passed, and any option never picked is still null. Closing
        // afterwards clears them locally and returns to the fighter list.
        CharacterBuilder.instance.SavePreferences(CurrentCharacterEditing, CurrentSkinSelected, CurrentTauntSelected, CurrentIntroSelected, CUrrentVictorySelected);

        CustomizeOptionsClosed();
    }

    public void TryPurchaseCharacter()
    {
        // A cost of -1 is rejected before credits are compared. Example: cost 1000 with 1200
        // credits attempts the purchase; cost 1000 with 800 credits, or cost -1, only plays the
        // error sound.
        if (CurrentCharacterEditing.CharacterCost != -1
            && CurrentCharacterEditing.CharacterCost <= LordeNorUserAccount.Instance.GetPlayerCreditValue())
        {
            AudioController.Play(AudioHelper.Purchase);
            CharacterBuilder.instance.TryPurchaseCharacter(CurrentCharacterEditing);
        }
        else
        {
            AudioController.Play(AudioHelper.Error);
        }
    }

    // Try buying the selected asset for the character the player is editing.
    public void TryPurchaseAsset()
    {
        // Cast to long, ulong.MaxValue becomes -1, which would pass the <= test against any
        // non-negative balance, so that cost is excluded first.
        if (lastSelectedAsset.Cost != ulong.MaxValue
            && (long)lastSelectedAsset.Cost <= LordeNorUserAccount.Instance.GetPlayerCreditValue())
        {
            AudioController.Play(AudioHelper.Purchase);
            CharacterBuilder.instance.TryPurchaseAsset(CurrentCharacterEditing, lastSelectedAsset);
        }
        else
        {
            AudioController.Play(AudioHelper.Error);
            Debug.Log("CustomizeChamptionsController::TryPurchaseAsset(), not enough credits to purchase asset.");
            // Besides the sound and the log, this path also shows the player an error through
            // GenericErrorLog.
            GenericErrorLog.Instance.LogErrorToDisplay(
                   "Not enough credits to purchase asset.",
                   "Try purchase asset. Not found credits");
        }
    }

    /// <summary>
    /// Matches the OnChangeLanguage delegate, which passes the manager. The argument is ignored,
    /// and the labels are read from LanguageManager.Instance.
    /// </summary>
    public void UpdateUIText(LanguageManager languagemanager)
    {
        UpdateUIText();
    }

    public void UpdateUIText()
    {
        // Each button label is optional, and unassigned ones are skipped.
        if (TextIntrosButton != null)
        {
            TextIntrosButton.text = LanguageManager.Instance.GetTextValue("CustChar.Intros");
        }
        if (TextSkinsButton != null)
        {
            TextSkinsButton.text = LanguageManager.Instance.GetTextValue("CustChar.Skins");
        }
        if (TextTauntsButton != null)
        {
            TextTauntsButton.text = LanguageManager.Instance.GetTextValue("CustChar.Taunts");
        }
        if (TextVictoryPoseButton != null)
        {
            TextVictoryPoseButton.text = LanguageManager.Instance.GetTextValue("CustChar.Victories");
        }
    }
}
