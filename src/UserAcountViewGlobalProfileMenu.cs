/*
 * Runs the signed-in profile widget: name plates, a dropdown animated by ProfileViewAnimator, and
 * a full profile panel with leaderboards, achievements, invitations and sign-out. In Start it
 * registers with LordeNorUserAccount.Instance as a sign-in, game-invite and basic-data observer;
 * those notifications refresh the names, invite count, credits and level. OnDestroy removes all
 * those registrations and the language subscription. Two private flags track whether the dropdown
 * and the full panel are open, and every open or close goes through the two Toggle methods so the
 * flags match what is shown. The static IsOpenFullProfileOnLoad lets other code ask for both
 * panels to open once when this menu starts.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System.Collections.Generic;
using TMPro;

public class UserAcountViewGlobalProfileMenu : MonoBehaviour, SignInObserver, GameInvitationsObserver, PlayerBasicDataUpdateObserver {

    /// <summary>
    /// Read once in Start and then reset to false, so each request opens the panels only one time.
    /// </summary>
    public static bool IsOpenFullProfileOnLoad = false;

    /// <summary>
    /// Every text in this list receives the same name on each sign-in notification.
    /// </summary>
    public List<TextMeshProUGUI> profileNameUpdates;
    public GameObject GameInviteCountImage;
    public Text gameInviteCount;
    //Panel visible at the top right when a user is signed in
    public GameObject playerProfilePanel;
    //extra panel containing leaderboards and acheivements and multiplayer invitations 
    //and sign out button
    public GameObject GooglePlayFullProfilePanel;

    public Text ExpandViewCreditsText;
    public Text ExpandViewLevelText;


    public Text Text_ExpandViewCreditsLabel;
    public Text Text_ExpandViewLevelLabel;
    public Text Text_MyProfile;
    public Text Text_GameInvitations;
    public Text Text_SignOut;

    public List<GameObject> GameCenterSpecific;
    public List<GameObject> GooglePlayGamesSpecific;

    public LoadingIcon LoadingIcon;

    /// <summary>
    /// Only these flags decide which way a toggle goes; the panels' actual active state is never
    /// read.
    /// </summary>
    private bool isDropDownOpen = false;
    private bool isPlayerFullProfileOpen = false;
    public EasyTween ProfileViewAnimator;
    public Image PlayerCardIcon;

    public void OnNotifyUserSignIn()
    {

        // Shows the account user name only when both the native and PlayFab logins are complete;
        // otherwise it shows the localized placeholder.
        if (LordeNorUserAccount.Instance.IsAuthenticated())
        {
            UpdatePlayerNameText(LordeNorUserAccount.Instance.GetPlayerUsername());
        }
        else
        {
            UpdatePlayerNameText(LanguageManager.Instance.GetTextValue("GooglePlayProfile.Name"));

        }


    }

    void UpdatePlayerNameText(string name)
    {
        foreach (var nameplacehold in profileNameUpdates)
        {
            nameplacehold.SetText(name);

        }
    }

    public void ShowLeaderboards()
    {
        AudioController.Play(AudioHelper.SecondaryButton);
        LordeNorUserAccount.Instance.ShowLeaderBoardsUI();

    }

    public void ShowAchievementsPressed()
    {
        AudioController.Play(AudioHelper.SecondaryButton);
        LordeNorUserAccount.Instance.ShowAchievementUI();

    }

    public void OnNotifyGameInviteUpdate()
    {
        // A positive count is shown as its number; zero or anything lower is shown as "0".
        if (LordeNorUserAccount.Instance.NumberOfInvitations > 0)
        {
            if (gameInviteCount != null)
            {
                gameInviteCount.text = string.Empty + LordeNorUserAccount.Instance.NumberOfInvitations;
            }
        }
        else
        {
            if (gameInviteCount != null)
            {
                gameInviteCount.text = "0";
            }
        }

    }


    // Use this for initialization
    void Start()
    {
        LanguageManager.Instance.OnChangeLanguage += UpdateUIText;
        UpdateUIText();

        LordeNorUserAccount.Instance.RegisterSignInListener(this, true);
        LordeNorUserAccount.Instance.RegisterGameInviteUpdateListener(this);
        LordeNorUserAccount.Instance.RegisterBasicDataListener(this);

        if (playerProfilePanel != null)
        {
            playerProfilePanel.SetActive(false);
        }




        if (profileNameUpdates == null)
        {
            profileNameUpdates = new List<TextMeshProUGUI>();
        }


        if (GooglePlayFullProfilePanel != null)
        {

            GooglePlayFullProfilePanel.SetActive(false);


        }

        // Each Toggle runs only if its flag is still closed, so both panels end up open whatever
        // their earlier state.
        if(IsOpenFullProfileOnLoad == true)
        {
            if(isDropDownOpen == false)
            {
                ToggleOpenCloseExpandPanel();
            }
            if(isPlayerFullProfileOpen == false)
            {
                ToggleOpenCloseFullProfilePanel();
            }
            IsOpenFullProfileOnLoad = false;
        }

        // These lists are iterated without null checks, so both must be assigned; Game Center
        // items are hidden and Google Play items shown.
        foreach (GameObject go in GameCenterSpecific)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in GooglePlayGamesSpecific)
        {
            go.SetActive(true);
        }


    }

    void OnDestroy()
    {
        LordeNorUserAccount.Instance.UnRegisterSignInListener(this);
        LordeNorUserAccount.Instance.UnRegisterGameInviteUpdateListener(this);
        LordeNorUserAccount.Instance.UnRegisterBasicDataListener(this);
        LanguageManager.Instance.OnChangeLanguage -= UpdateUIText;

    }


    public void GlobalPlayerProfileClicked()
    {
        // In the editor the dropdown opens even without a login; elsewhere, an unauthenticated
        // click starts TrySignIn instead.
        if (Application.isEditor || LordeNorUserAccount.Instance.IsAuthenticated())
        {
            OpenExtendPanelClicked();

        }
        else
        {
            AudioController.Play(AudioHelper.SecondaryButton);
            LordeNorUserAccount.Instance.TrySignIn();

        }
    }


    public void ToggleOpenCloseExpandPanel()
    {

        if (!isDropDownOpen)
        {
            isDropDownOpen = true;
        }
        else
        {
            isDropDownOpen = false;
        }
        // The animator call is the same in both directions, so the flag and the visible state stay
        // in step only if every open or close goes through here.
        ProfileViewAnimator.OpenCloseObjectAnimation();
    }

    public void ToggleOpenCloseFullProfilePanel()
    {

        // Unlike the dropdown, the full panel is shown or hidden directly with SetActive.
        if (!isPlayerFullProfileOpen)
        {
            isPlayerFullProfileOpen = true;
            GooglePlayFullProfilePanel.SetActive(true);
        }
        else
        {
            isPlayerFullProfileOpen = false;
            GooglePlayFullProfilePanel.SetActive(false);
        }
    }

    public void OpenExtendPanelClicked()
    {
        AudioController.Play(AudioHelper.BaseSelectButton);

        // Asks for a fresh invitation count before opening; any result comes back through
        // OnNotifyGameInviteUpdate.
        LordeNorUserAccount.Instance.UpdateInvitationCount();
        ToggleOpenCloseExpandPanel();
    }

    public void CloseExtendPanelClicked()
    {

        AudioController.Play(AudioHelper.Back);

        ToggleOpenCloseExpandPanel();
    }

    public void CloseFullPanelClicked()
    {
        AudioController.Play(AudioHelper.Back);


        ToggleOpenCloseFullProfilePanel();
    }

    public void MyProfileClicked()
    {

        AudioController.Play(AudioHelper.BaseSelectButton);


        ToggleOpenCloseFullProfilePanel();
    }

    public void GameInvitationsClicked()
    {
        AudioController.Play(AudioHelper.BaseSelectButton);
        LordeNorUserAccount.Instance.GetInvitationInbox();
    }


    public void OnSignOutClicked()
    {
        if (LordeNorUserAccount.Instance.IsAuthenticated())
        {
            AudioController.Play(AudioHelper.BaseSelectButton);
            LordeNorUserAccount.Instance.SignOut();
        }
        else
        {
            AudioController.Play(AudioHelper.Error);
        }
        // The dropdown toggles whether or not a sign-out happened; a press while not authenticated
        // only plays the error sound.
        ToggleOpenCloseExpandPanel();
    }

    public void OnPlayerBasicDataNotification()
    {
        if (ExpandViewCreditsText != null)
        {
            // Credits and level are read from the account again on every basic-data notification.
            ExpandViewCreditsText.text = LordeNorUserAccount.Instance.GetPlayerCreditValue().ToString();
        }
        if (ExpandViewLevelText != null)
        {
            ExpandViewLevelText.text = LordeNorUserAccount.Instance.GetPlayerLevelValue().ToString();

        }
    }

    //remember to unregister
    public void UpdateUIText(LanguageManager languagemanager)
    {
        UpdateUIText();
    }

    public void UpdateUIText()
    {
        // Each label is refreshed only if it is assigned; this runs in Start and on every language
        // change.
        if (Text_ExpandViewCreditsLabel != null)
        {
            Text_ExpandViewCreditsLabel.text = LanguageManager.Instance.GetTextValue("FirebaseExt.Credits");
        }
        if (Text_ExpandViewLevelLabel != null)
        {
            Text_ExpandViewLevelLabel.text = LanguageManager.Instance.GetTextValue("FirebaseExt.Level");
        }
        if (Text_GameInvitations != null)
        {
            Text_GameInvitations.text = LanguageManager.Instance.GetTextValue("GooglePlayExt.InviteInbox");
        }
        if (Text_MyProfile != null)
        {
            Text_MyProfile.text = LanguageManager.Instance.GetTextValue("GooglePlayExt.MyProfile");
        }
        if (Text_SignOut != null)
        {
            Text_SignOut.text = LanguageManager.Instance.GetTextValue("GooglePlayExt.LogOut");
        }
    }



}
