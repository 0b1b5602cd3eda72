/*
 * Builds the end-of-match screen. It lists players in ranked stat rows, plays transition audio,
 * slows time, and after a scaled one-second delay restores time, opens the overview tab and fills
 * in the local player's XP, credit and per-stat cards. SetPreThisGameUpdateValues records starting
 * XP and credit so the earned amounts can be shown as differences. ShowGameOverPanel adds this
 * panel to the account's gameOverObservers, so OnGameOverUpdateNotification can rebuild the
 * experience section later. ExperienceData is shared by the card builder and the scroller delegate
 * methods, which read it by index.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System.Linq;

// This class handles the end of game screen by populating it with end of game data.
public class GameOverPanel : MonoBehaviour, IEnhancedScrollerDelegate, GameOverUpdateObserver {

	// Tabs
	public GameObject GameStatsPanel;
    public GameObject PlayerStatPanel;
    public GameObject PlayerGameStatPrefab;
    public GameObject PlayerOverviewContainer;
    public GameObject PlayerOverviewPrefab;
    public GameController gameController;
    public EasyTween FXGameOverTween;
    public EasyTween TweenToggleGameOverviewPanel;

    // End of game experience data
    List<PlayerPostGameExperienceData> ExperienceData;
    public EnhancedScroller experienceScroller;
    public PlayerPostGameExperienceCellView experienceCellViewPrefab;

    // XP and credit map
    public Text CreditEarned;
    public Text XPEarned;
    public Text CurrentTotalXP;
    public Text NextLevelXP;
    public Text NextLevelNumber;
    public Image XPSlider;
    public GameObject RightArrow;

    // Data that is loaded before the current game
    [HideInInspector]
	public long XPAtMatchStart;
	[HideInInspector]
	public long CreditAtMatchStart;

    // Sync message after match
    [HideInInspector]
    public bool IsSyncAfterMatch;

    public Animator GameOverAnimator;

	// Open trget tabs
	public void OpenGameOverview() {
		// The two tabs are exclusive: each opener shows its own panel and hides the other.
		PlayerStatPanel.SetActive (false);
		GameStatsPanel.SetActive (true);
	}

	public void OpenPlayerOverview() {
		PlayerStatPanel.SetActive (true);
		GameStatsPanel.SetActive (false);
	}

	//Load starting data
    public void LoadPlayerGameStatPanel() {
        if (GameStatsPanel == null) {
            Debug.Log("GameOverPanel::LoadPlayerGameStats, no container found.");
            return;
        }

		// Works on a list copied from the players dictionary's values, so removing and sorting
		// does not change GameController.players.
		List<LordeNorPlayer> playerList = GameController.players.Select(x => x.Value).ToList();

		// Early leavers are gathered first and removed afterwards, because removing from
		// playerList inside its own foreach would throw an InvalidOperationException.
		List<LordeNorPlayer> leftEarly = new List<LordeNorPlayer>();
		foreach (LordeNorPlayer player in playerList) {
			if (player.IsLeftGameEarly()) {
				leftEarly.Add (player);
			}
		}

		foreach (LordeNorPlayer player in leftEarly) {
			playerList.Remove (player);
		}

		// These player should really only be spectators
		playerList.Sort((x1, x2) => x1.PlacementInCurrentGame.CompareTo(x2.PlacementInCurrentGame));
		// These players should definitely have been removed by the time of sort
		leftEarly.Sort((x1, x2) => x1.PlacementInCurrentGame.CompareTo(x2.PlacementInCurrentGame));
		// Append left early list to the bottom of the actual player list
		foreach (LordeNorPlayer player in leftEarly) {
			// Players who finished come first and early leavers last, each group in ascending
			// PlacementInCurrentGame; for example A(2), B(1) and early-leaver C(3) give B, A, C.
			playerList.Add (player);
		}

		foreach(LordeNorPlayer player in playerList) {
			// Each row is parented to GameStatsPanel and its localScale is reset, because
			// SetParent keeps world scale by default and a scaled canvas would otherwise resize
			// the row.
			GameObject go = MonoBehaviour.Instantiate(PlayerGameStatPrefab);
			go.transform.SetParent (GameStatsPanel.transform);
			go.transform.localScale = new Vector3 (1f, 1f, 1f);
			LordeNorPlayerUI playerUI = go.GetComponent<LordeNorPlayerUI> ();
			playerUI.RegisterPlayerWithUI (player);
			go.name = player.UserAccount_NetworkName;

			// Details are filled while the player is registered with the row, and the player is
			// unregistered straight after.
			playerUI.UpdateScoreDetailsList ();
			playerUI.UnRegisterPlayerWithUI (false);
		}

		AudioController.Play ("transition_WhooshLong");
		AudioController.Play ("GameOver");
		AudioController.PlayMusicPlaylist ("IdleMusic");
		// Invoke runs on scaled time, so with timeScale set to 0.25 below, the 1-second delay
		// lasts about 4 real seconds.
		Invoke ("ShowGameOverPanel",1f);
		Time.timeScale = 0.25f;

		GameOverAnimator.SetTrigger ("EndGameStart");
	}

	public void ToggleOnStatisticsMenu() {
		// OpenCloseObjectAnimation toggles, so it is only called when the panel is open, which
		// closes it.
		if (TweenToggleGameOverviewPanel.IsObjectOpened ()) {
			TweenToggleGameOverviewPanel.OpenCloseObjectAnimation ();
		}
	}

	public void ShowGameOverPanel() {
		// Restores the normal speed after the slow-motion set by LoadPlayerGameStatPanel.
		Time.timeScale = 1f;
		FXGameOverTween.OpenCloseObjectAnimation();
		OpenGameOverview ();
		gameController.CleanupPostGame ();
        // Register for when LordeNorUserAccount.Instance receives user assets
        LordeNorUserAccount.Instance.gameOverObservers.Add(this);
        // Fills the section right away with the current account values; the observer notification
        // can refill it later.
        LoadThisPlayerExperienceData();
		Canvas.ForceUpdateCanvases();
	}

	public void PlayAgainPressed() {
		// Online games restart through the multiplayer controller; offline games reload the active
		// scene by its name.
		if (GameController.isOnlineMultiplayer) {
			MultiplayerController.Instance.SignInAndStartMPGame (true);
		} else {
			bl_SceneLoaderUtils.GetLoader.LoadLevel(SceneManager.GetActiveScene().name);
		}
	}

	public void MainMenuPressed() {
		AudioController.Play (AudioHelper.Back);
		// The ad video is requested on both the online and the offline path, before leaving.
		GlobalSceneGameObject.instance.PlayAdNetworkVideo ();

		if (GameController.isOnlineMultiplayer) {
			MultiplayerController.Instance.LeaveRoom ();
		} else {
			bl_SceneLoaderUtils.GetLoader.LoadLevel("MainMenu");
		}
	}

    public void LoadThisPlayerExperienceData() {

        // Handle empty data
        if (LordeNorUserAccount.Instance.IsAuthenticated()) {
            // Experience
            float xpPercent = 0f;
            // The guard avoids dividing by zero; for example 150 XP into a 600 XP level gives a
            // fill of 0.25.
            if (LordeNorUserAccount.Instance.GetXPForNextLevel() > 0) {
                xpPercent = (float) LordeNorUserAccount.Instance.GetCurrentXPForLevel() / LordeNorUserAccount.Instance.GetXPForNextLevel();
            }
            // Earned amounts are current totals minus the values stored by
            // SetPreThisGameUpdateValues; 1200 now against 1000 at start shows "+200". If those
            // values were never set they are 0, and the whole total is shown.
            CreditEarned.text = "+" + (LordeNorUserAccount.Instance.GetPlayerCreditValue() - CreditAtMatchStart).ToString();
            XPEarned.text = "+" + (LordeNorUserAccount.Instance.GetPlayerExperienceValue() - XPAtMatchStart).ToString();
            CurrentTotalXP.text = LordeNorUserAccount.Instance.GetCurrentXPForLevel().ToString();
            NextLevelXP.text = LordeNorUserAccount.Instance.GetXPForNextLevel().ToString();
            NextLevelNumber.text = (LordeNorUserAccount.Instance.GetPlayerLevelValue() + 1).ToString();
            XPSlider.fillAmount = xpPercent;

            // Player statistics
            ExperienceData = new List<PlayerPostGameExperienceData>();
            // Old cards are destroyed because this method can run twice, from ShowGameOverPanel
            // and from the notification. Destroy takes effect at the end of the frame.
            for (int i = 0; i < PlayerOverviewContainer.transform.childCount; i++) {
                Object.Destroy(PlayerOverviewContainer.transform.GetChild(i).gameObject);
            }

            long GamesPlayed = LordeNorUserAccount.Instance.Get_Leaderboard_GamesPlayed();
            float KOs = GameController.localPlayer.GetNumberOfKOs();
            float KOdBy = GameController.localPlayer.GetDeathsFromOtherPlayer();
            float SelfDestructs = GameController.localPlayer.GetDeathsFromSelf();
            // The averages are the lifetime counts divided by games played, for example 6
            // eliminations over 3 games gives 2; with 0 games this match's counts stay.
            if (GamesPlayed > 0) {
                KOs = (float) LordeNorUserAccount.Instance.Get_Leaderboard_Eliminations() / GamesPlayed;
                KOdBy = (float) LordeNorUserAccount.Instance.Get_Leaderboard_BeingEliminated() / GamesPlayed;
                SelfDestructs = (float) LordeNorUserAccount.Instance.Get_Leaderboard_SelfDestruct() / GamesPlayed;
            }
            // Each card takes this match's count as its second argument and the average, or the
            // match count, as its last argument.
            ExperienceData.Add(new PlayerPostGameExperienceData("Eliminations", GameController.localPlayer.GetNumberOfKOs(),
                null, KOs));
            ExperienceData.Add(new PlayerPostGameExperienceData("Eliminated", GameController.localPlayer.GetDeathsFromOtherPlayer(),
                null, KOdBy));
            ExperienceData.Add(new PlayerPostGameExperienceData("Self-Destruct", GameController.localPlayer.GetDeathsFromSelf(),
                null, SelfDestructs));

            foreach (PlayerPostGameExperienceData experience in ExperienceData) {
                GameObject cellObject = Object.Instantiate(PlayerOverviewPrefab);
                PlayerPostGameExperienceCellView cellView = cellObject.GetComponent<PlayerPostGameExperienceCellView>();
                cellView.SetData(experience);
                cellView.transform.SetParent(PlayerOverviewContainer.transform);
                cellView.transform.localScale = new Vector3(1f, 1f, 1f);
            }

        } else {
            // Without authentication the arrow is hidden and no experience cards are built.
            RightArrow.gameObject.SetActive(false);
        }
        Canvas.ForceUpdateCanvases();
        System.GC.Collect();
    }

    /// <summary>
    /// Must run before the match's rewards are applied, otherwise the earned differences shown at
    /// the end come out as zero or too small.
    /// </summary>
    public void SetPreThisGameUpdateValues() {
		XPAtMatchStart = LordeNorUserAccount.Instance.GetPlayerExperienceValue ();
		CreditAtMatchStart = LordeNorUserAccount.Instance.GetPlayerCreditValue ();
	}

    public void ShareGamePlay() {
		AnalyticsEvent.ScreenVisit(GlobalParameters.SCREEN_GAMEREPLAY);
    }

    public int GetNumberOfCells(EnhancedScroller scroller) {
        // Reports one cell per entry built by LoadThisPlayerExperienceData.
        return ExperienceData.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
        // Every cell uses the same fixed size of 100.
        return 100;
    }

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
	    // Takes a recycled view from the scroller's pool for the prefab, then fills it from the
	    // entry at dataIndex.
	    PlayerPostGameExperienceCellView cellView = experienceScroller.GetCellView(experienceCellViewPrefab) as PlayerPostGameExperienceCellView;
        cellView.SetData(ExperienceData[dataIndex]);
        return cellView;
	}

    public void OnGameOverUpdateNotification() {
        LoadThisPlayerExperienceData();
        // The flag is set only after the section has been rebuilt with the updated account data.
        IsSyncAfterMatch = true;
    }
}
