/*
 * Drives a reward-video button: a press plays the secondary click sound and asks
 * GlobalSceneGameObject.instance to show the ad. It also keeps the button label localized by
 * subscribing to LanguageManager language changes in Start and unsubscribing in OnDestroy.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class TaldetoAdWidget : MonoBehaviour
{
    LordeNorUserAccount myUserAccount;

    private bool rewardBasedEventHandlerSet = false;
    public Text Text_OpenRewardVideo;

    void Awake()
    {

    }


    // Use this for initialization
    void Start()
    {
        LanguageManager.Instance.OnChangeLanguage += UpdateUIText;
        UpdateUIText();
        myUserAccount = LordeNorUserAccount.Instance;
    }

    public void OnDestroy()
    {
        LanguageManager.Instance.OnChangeLanguage -= UpdateUIText;
    }

    public void PlayRewardAddPressed()
    {
        AudioController.Play(AudioHelper.SecondaryButton);

        ShowAd();
    }


    public void ShowAd()
    {
        GlobalSceneGameObject.instance.PlayRewardAdNetworkVideo();
    }

    //remember to unregister
    public void UpdateUIText(LanguageManager languagemanager)
    {
        // This overload matches the OnChangeLanguage event signature and simply refreshes the
        // label.
        UpdateUIText();
    }

    public void UpdateUIText()
    {
        if (Text_OpenRewardVideo != null)
        {
            Text_OpenRewardVideo.text = LanguageManager.Instance.GetTextValue("Ads.WatchRewardAd");
        }
    }





}
