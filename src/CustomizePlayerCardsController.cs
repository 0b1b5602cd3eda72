/*
 * Lists every player card from PlayerCardBuilder as a toggle and turns on the one that matches the
 * saved preference. Each selection refreshes the preview sprite and swaps between a purchase icon
 * showing the cost and a save icon. currentAssetSelected carries the chosen card from the toggle
 * handler to the accept button, which either buys the card through PlayerCardBuilder or saves it
 * as the preference. Start subscribes to language changes and account data updates, and OnDestroy
 * removes both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SmartLocalization;



public class CustomizePlayerCardsController : MonoBehaviour, PlayerBasicDataUpdateObserver
{
    public GameObject PlayerCardsContentHolder;
    public GameObject CustomizeContentButton;

    public GameObject PurchaseIcon;
    public GameObject SavePreferenceIcon;
    public Button PurchaseOKButton;
    public Text PurchaseCost;


    /// <summary>
    /// Set by BuildPlayerCards when a card matches the preference, or by OnToggleCardOption. The
    /// preview, accept and purchase methods dereference it, so a card must be selected first.
    /// </summary>
    public TaldetoCustomAssetToggle currentAssetSelected;

    public Image PreviewContent;
    public Text Text_PlayerCardsHeader;

    public Text TotalUserCredits;


    // Use this for initialization
    void Start()
    {

        // Register the Localization Delegate.
        LanguageManager.Instance.OnChangeLanguage += UpdateUIText;
        UpdateUIText();

        BuildPlayerCards();

        LordeNorUserAccount.Instance.RegisterBasicDataListener(this);

    }

    public void OnDestroy()
    {
        LanguageManager.Instance.OnChangeLanguage -= UpdateUIText;
        LordeNorUserAccount.Instance.UnRegisterBasicDataListener(this);
    }

    /// <summary>
    /// Shows the player's credits whenever they change.
    /// </summary>
    public void OnPlayerBasicDataNotification()
    {
        TotalUserCredits.text = LordeNorUserAccount.Instance.GetPlayerCreditValue().ToString();
    }

    public void LoadPlayerPreviewAsync()
    {
        // The sprite is looked up by the selected card's PlayFab_ID.
        PreviewContent.sprite = PlayerCardBuilder.instance.GetPlayerCardSprite(currentAssetSelected.assetRef.PlayFab_ID);
    }

    public void BuildPlayerCards()
    {
        List<TaldetoCustomAssetWrapper> assets = PlayerCardBuilder.instance.GetPlayerCardWrappers();

        // If several cards match the preference, the last one wins. If none does, no card is
        // turned on and currentAssetSelected keeps its previous value.
        GameObject preferenceSelectedGo = null;

        // Instantiate a prefab for all cards.
        foreach (TaldetoCustomAssetWrapper skin in assets)
        {
            GameObject obj = GameObject.Instantiate(CustomizeContentButton);
            obj.name = skin.PlayFab_ID;

            // Add on click listener to update the icons to whether or not they're locked.
            obj.GetComponent<Toggle>().group = PlayerCardsContentHolder.GetComponent<ToggleGroup>();
            // Every card shares one handler, which tells cards apart through the EventSystem's
            // selected object.
            obj.GetComponent<Toggle>().onValueChanged.AddListener(OnToggleCardOption);

            // The saved preference is matched against the card's PlayFab_ID, also the object name.
            if (skin.PlayFab_ID == PlayerCardBuilder.instance.preference.PlayFab_ItemID)
            {
                preferenceSelectedGo = obj;
            }

            obj.GetComponent<TaldetoCustomAssetToggle>().assetRef = skin;
            obj.transform.SetParent(PlayerCardsContentHolder.transform);
        }

        if (preferenceSelectedGo != null)
        {
            currentAssetSelected = preferenceSelectedGo.GetComponent<TaldetoCustomAssetToggle>();
            // Select runs first so this card is the EventSystem's selected object when setting
            // isOn fires OnToggleCardOption; that handler then reads this card and updates the
            // icons and the preview.
            preferenceSelectedGo.GetComponent<Toggle>().Select();
            preferenceSelectedGo.GetComponent<Toggle>().isOn = true;
        }


    }



    public void OnToggleCardOption(bool arg)
    {
        if (arg)
        {
            AudioController.Play(AudioHelper.SelectItemInList);

            // The card is taken from the EventSystem's selected object, so the toggle that changed
            // must also be the selected one.
            currentAssetSelected = EventSystem.current.currentSelectedGameObject.GetComponent<TaldetoCustomAssetToggle>();

            UpdateAssetOptionOKPurchaseButton();

            LoadPlayerPreviewAsync();
        }
    }

    public void UpdateAssetOptionOKPurchaseButton()
    {
        if (currentAssetSelected != null)
        {
            if (!currentAssetSelected.assetRef.IsUnlocked)
            {
                PurchaseIcon.SetActive(true);
                SavePreferenceIcon.SetActive(false);
                PurchaseCost.text = currentAssetSelected.assetRef.Cost.ToString();

                // Example: a locked card costing 250 with 100 credits shows "250" and disables the
                // button; with 300 credits the button is enabled.
                if (LordeNorUserAccount.Instance.GetPlayerCreditValue() >= (long)currentAssetSelected.assetRef.Cost)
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

    public void GoBackPressed()
    {
        AudioController.Play(AudioHelper.Back);
        SceneManager.LoadScene("MainMenu");
    }

    public void OptionsAcceptButtonPressed()
    {
        // Are we confirming a selection or are we buying an option.
        if (!currentAssetSelected.assetRef.IsUnlocked)
        {
            TryPurchaseAsset();
        }
        else
        {
            SavePlayerCardPreference();
        }
    }

    // Save the player card preference the player selected
    private void SavePlayerCardPreference()
    {
        AudioController.Play(AudioHelper.Confirm);
        Debug.Log("[PLayerCardsController] Saving Preferences..." + currentAssetSelected.assetRef.Name);

        // Only the card's ID is saved, and the screen stays as it is.
        PlayerCardBuilder.instance.SavePreferences(currentAssetSelected.assetRef.PlayFab_ID);
    }

    public void TryPurchaseAsset()
    {
        // Cast to long, ulong.MaxValue becomes -1 and would pass the <= test against any
        // non-negative balance, so that cost is rejected first.
        if (currentAssetSelected.assetRef.Cost != ulong.MaxValue
            && (long)currentAssetSelected.assetRef.Cost <= LordeNorUserAccount.Instance.GetPlayerCreditValue())
        {
            AudioController.Play(AudioHelper.Purchase);
            PlayerCardBuilder.instance.TryPurchaseAsset(currentAssetSelected.assetRef);
        }
        else
        {
            AudioController.Play(AudioHelper.Error);
            Debug.Log("CustomizePlayerCards::TryPurchaseAsset(), not enough credits to purchase asset.");
        }
    }

    /// <summary>
    /// Matches the OnChangeLanguage delegate, and the passed manager is ignored.
    /// </summary>
    public void UpdateUIText(LanguageManager languagemanager)
    {
        UpdateUIText();
    }

    public void UpdateUIText()
    {
        if (Text_PlayerCardsHeader != null)
        {
            Text_PlayerCardsHeader.text = LanguageManager.Instance.GetTextValue("PlayerCards.Header");
        }
    }
}
