/*
 * Runs a loading screen as a chain of stages: sign-in, then local player settings, then an async
 * scene load. CheckIsReadyForMainMenu is called again after each stage finishes and starts the
 * first stage whose completion flag is still false. Sign-in finishes through the SignInObserver
 * callback, settings load within the same call, and the scene coroutines set LoadNextSceneComplete
 * once Unity's load progress nears its plateau. When every flag is set, the bar fills and a
 * continue button appears. The loaded scene stays inactive until ActivateScene is called.
 */
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CustomSplashScreen : MonoBehaviour, SignInObserver
{
    public Image LoadingProgress;
    public Text LoadingStageText;
    public Text ReadyToPlayText;
    public Animator TextAnimator;

    [HideInInspector]
    public bool LoadNextSceneComplete;
    [HideInInspector]
    public bool IsSignInProtocolComplete;
    [HideInInspector]
    public bool IsLoadLocalSettingsComplete;
    [HideInInspector]
    public bool IsFillEmptyTimeComplete;
    /// <summary>
    /// Seconds, counted from StartLoadingTime, over which FillRestOfLoadingScreen spreads the rest
    /// of the bar.
    /// </summary>
    float MinLoadingTime = 3f;
    public Button ClickAnywhereToContinue;


    AsyncOperation asyncLoad;
    float StartLoadingTime;
    LanguageManager languageManager;
    LordeNorUserAccount myUserAccount;
    float LoadingProgressVar;

    [HideInInspector]
    public bool IsLaunchTrainingScene;
    public bool TestIsForceLaunceTrainingScene;

    public void Start()
    {
        ClickAnywhereToContinue.gameObject.SetActive(false);
        StartLoadingTime = Time.time;
        languageManager = LanguageManager.Instance;
        LanguageManager.SetDontDestroyOnLoad();

        ReadyToPlayText.gameObject.SetActive(false);

        myUserAccount = LordeNorUserAccount.Instance;
        // The first stage check runs a quarter second after Start rather than inside it.
        Invoke("CheckIsReadyForMainMenu", 0.25f);
    }

    public void OnDestroy()
    {
        // Pairs with the RegisterSignInListener call made during the sign-in stage.
        myUserAccount.UnRegisterSignInListener(this);
    }

    public void ActivateScene()
    {
        // Releases the scene that the load coroutines hold back with allowSceneActivation = false,
        // which lets isDone become true.
        asyncLoad.allowSceneActivation = true;
        AnalyticsEvent.FirstInteraction("ActivateScene");
    }

    public void ReadyForMainMenu()
    {
        LoadingProgress.fillAmount = 1;
        LoadingStageText.text = "Ready for battle.";
        ReadyToPlayText.gameObject.SetActive(true);
        TextAnimator.SetTrigger("Play");
        ClickAnywhereToContinue.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each call starts at most one stage and returns, leaving the completion callback to call back
    /// in. The progress values 0, 0.25 and 0.5 mark how many stages are done.
    /// </summary>
    public void CheckIsReadyForMainMenu()
    {
        bool isReady = true;
        if (IsSignInProtocolComplete == false)
        {
            isReady = false;

            LoadingProgressVar = 0;

            LoadingStageText.text = "Looking for server...";
            // OnNotifyUserSignIn sets IsSignInProtocolComplete and re-enters this method, which
            // then moves on to settings.
            myUserAccount.RegisterSignInListener(this, false);
            myUserAccount.TrySignIn();
            return;
        }
        else
        {
            LoadingProgressVar = 0.25f;
            if (IsLoadLocalSettingsComplete == false)
            {
                isReady = false;
                LoadLocalPlayerPrefStep();
                return;
            }
            else
            {
                LoadingProgressVar = 0.5f;
                //load the scene
                if (IsLaunchTrainingScene == false)
                {
                    if (LoadNextSceneComplete == false)
                    {
                        isReady = false;
                        StartCoroutine(AsyncLoadMainMenu());
                        return;
                    }
                }
                else
                {
                    if (LoadNextSceneComplete == false)
                    {
                        isReady = false;
                        StartCoroutine(AsyncLoadTrainingMenu());
                        // The tutorial is recorded as completed locally at the moment the training
                        // scene starts loading.
                        LordeNorUserAccount.Instance.WriteLocalTutorialCompleted(true);
                        return;
                    }
                }
            }
        }

        // Reached only after all three stage flags are set.
        LoadingProgress.fillAmount = LoadingProgressVar;
        if (isReady == true)
        {
            ReadyForMainMenu();
        }
    }

    public void LoadLocalPlayerPrefStep()
    {
        // The flag is set first so that the nested CheckIsReadyForMainMenu call below moves past
        // this stage.
        IsLoadLocalSettingsComplete = true;
        LoadingStageText.text = "Loading player settings...";
        myUserAccount.LoadLocalSettings();
        if (TestIsForceLaunceTrainingScene == true)
        {
            IsLaunchTrainingScene = true;
        }
        else
        {
            // Training runs when the tutorial is incomplete; the test flag overrides that.
            IsLaunchTrainingScene = !myUserAccount.IsTutorialComplete;
        }

        CheckIsReadyForMainMenu();
    }

    IEnumerator FillRestOfLoadingScreen()
    {
        float LoadingAmountLeft = 1 - LoadingProgressVar;
        // Example: progress 0.5, 1 second elapsed, MinLoadingTime 3 gives 0.5 / 2 = 0.25, added
        // every frame and capped at 1 by Mathf.Min.
        float StepSize = LoadingAmountLeft / (MinLoadingTime - (Time.time - StartLoadingTime));
        while (StartLoadingTime + MinLoadingTime > Time.time)
        {
            LoadingProgressVar = Mathf.Min(1, LoadingProgressVar + StepSize);
            LoadingProgress.fillAmount = LoadingProgressVar;
            yield return null;
        }
        IsFillEmptyTimeComplete = true;
        CheckIsReadyForMainMenu();
    }

    IEnumerator AsyncLoadMainMenu()
    {
        asyncLoad = SceneManager.LoadSceneAsync("MainMenu");
        LoadingStageText.text = "Preparing for battle...";
        asyncLoad.allowSceneActivation = false;

        while (!asyncLoad.isDone)
        {
            // With activation withheld, Unity's progress stops at 0.9, so dividing by 0.9 maps
            // 0–0.9 onto 0.5–1.0; for example, 0.45 gives 0.75.
            LoadingProgressVar = 0.5f + (asyncLoad.progress / 0.9f * 0.5f);
            LoadingProgress.fillAmount = LoadingProgressVar;

            // The flag guard makes this hand-off happen once per load, while the loop keeps
            // running until activation.
            if (asyncLoad.progress >= 0.89f && LoadNextSceneComplete == false)
            {
                LoadNextSceneComplete = true;
                CheckIsReadyForMainMenu();
            }
            yield return null;
        }
    }

    public void OKLaunchTraining()
    {
        IsLaunchTrainingScene = true;
        // Re-runs the stage check with the training branch chosen.
        CheckIsReadyForMainMenu();
    }

    IEnumerator AsyncLoadTrainingMenu()
    {
        asyncLoad = SceneManager.LoadSceneAsync("IntroTrainingScene");
        LoadingStageText.text = "Launching training scene...";
        asyncLoad.allowSceneActivation = false;

        while (!asyncLoad.isDone)
        {
            // Uses the same 0.9-plateau mapping as AsyncLoadMainMenu.
            LoadingProgressVar = 0.5f + (asyncLoad.progress / 0.9f * 0.5f);
            LoadingProgress.fillAmount = LoadingProgressVar;

            if (asyncLoad.progress >= 0.89f && LoadNextSceneComplete == false)
            {
                LoadNextSceneComplete = true;
                CheckIsReadyForMainMenu();
            }
            yield return null;
        }
    }

    public void OnNotifyUserSignIn()
    {
        // Called by the account after sign-in completes; it resumes the stage chain.
        IsSignInProtocolComplete = true;
        CheckIsReadyForMainMenu();
    }
}
