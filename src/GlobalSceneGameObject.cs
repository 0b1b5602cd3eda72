/*
 * Runs one persistent ad controller. The first instance keeps the screen awake, caps the frame
 * rate at 30, and subscribes to the interstitial and rewarded video callbacks before initializing
 * each; any duplicate destroys itself. Showing either ad pauses all audio, and its finish callback
 * unpauses it, then credits the reward or notifies the registered listeners.
 */
using SA.UltimateAds;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class GlobalSceneGameObject : MonoBehaviour
{
    public static GlobalSceneGameObject instance;
    /// <summary>
    /// These listeners are told in list order when an interstitial finishes; the list starts empty.
    /// </summary>
    public List<VideoFinishedListener> Ad_VideoFinishedObserver = new List<VideoFinishedListener>(0);

    void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;

            // NOTE - Only register to the call back once.
            Video.OnFinished += VideoFinished;
            Video.Init();

            // NOTE - Only register to the call back once. 
            RewardedVideo.OnRewarded += Rewarded;
            RewardedVideo.Init();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
    }

    public void PlayAdNetworkVideo()
    {
        // Dont play any adds for ad free version.
        if (LordeNorUserAccount.Instance.IsAdFreeVersion) return;


        var random = new System.Random();

        // Next(0, 100) returns 0 to 99, so only 41 to 99 play the ad, about 59 of every 100 calls
        // when a video is ready.
        if (Video.IsVideoReady() && random.Next(0, 100) > 40)
        {
            AudioController.PauseAll(0.2f);
            Video.Show();

            AnalyticsEvent.AdStart(false, Video.LastAdNetworkPlayed);
        }
        else
        {
            if (!Video.IsVideoReady())
            {
                Debug.Log("[Game Over] Ad video not ready.");
            }
            else
            {
                Debug.Log("[Game Over] Not playing add this game over...");
            }
        }
    }

    public void PlayRewardAdNetworkVideo()
    {
        if (RewardedVideo.IsReady())
        {
            AudioController.PauseAll(0.2f);
            RewardedVideo.Show();
        }
        else
        {
            Debug.Log("[RewardAd] Ad video not ready.");
        }
    }

    #region EventHandlers

    private void Rewarded(bool success, string item, int amount)
    {
        AudioController.UnpauseAll(0.2f);

        // Audio resumes even when the reward fails; only a successful view credits the account.
        if (success)
        {
            LordeNorUserAccount.Instance.RewardVideoCompleted();
        }
    }

    private void VideoFinished(bool success)
    {
        AudioController.UnpauseAll(0.2f);

        Debug.Log("Video Finished " + success);

        NotifyVideoFinishedObservers(success);
        // Observers hear of the finish before the completion analytics event, whether or not the
        // video succeeded.
        AnalyticsEvent.AdComplete(false, Video.LastAdNetworkPlayed);
    }

    #endregion

    #region Notifiers
    private void NotifyVideoFinishedObservers(bool success)
    {
        foreach (var videoFinishedListener in Ad_VideoFinishedObserver)
        {
            videoFinishedListener.NotifyOnVideoFinished(success);
        }
    }
    #endregion
}
