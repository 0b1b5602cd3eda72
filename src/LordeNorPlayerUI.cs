/*
 * Drives one player's panel: name, character icon, ready and left-early markers, score, placement,
 * an animated health bar and a post-game stats list. RegisterPlayerWithUI binds a player and
 * subscribes this panel to its character and score updates. The player's character callback
 * refreshes the labels and, while the player is alive, subscribes to that player's game character,
 * whose updates start a coroutine that tweens the health bar. UpdateScoreDetailsList fills
 * ScoreData and makes this the scroller's delegate; the scroller then pulls row counts, sizes and
 * views from it. The canvas group stays transparent until a player is registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class LordeNorPlayerUI : MonoBehaviour, EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate, GameCharacterUpdateListener, PlayerGameCharacterUpdateListener, PlayerScoreUpdateListener
{
	public TextMeshProUGUI nameValue;
    public Image healthSlider;
    public Image PlayerGameCard;
    public Text playerLevel;
    public Image selectedPlayerCharacter;
	public Text totalScore;
    public Text PlayerGamePlacement;
    public Image CharacterSelectedImage;
    public Image PlayerLeftEarlyImage;
	public Image isReadyToPlay;
    public Image IsNotReadyToPlay;
    /// <summary>
    /// These extra labels get the same name text, but only when nameValue is assigned.
    /// </summary>
    public List<Text> nameValues = new List<Text>(0);
	public Animator DamageAnimator;
	/// <summary>
	/// Taken from this object in Awake; alpha 0 hides the panel and alpha 1 shows it.
	/// </summary>
	CanvasGroup canvasGroup;
	/// <summary>
	/// A duration in seconds for each health tween, not a rate.
	/// </summary>
	float SpeedToUpdateHealthShield = .5f;

    public LordeNorPlayer player;
	/// <summary>
	/// The game character this panel listens to; null while the player is dead or before the player
	/// first reports a live character.
	/// </summary>
	LordeNorGameCharacter character;
	
	float LastHealthPercent = 1f;
	float LastShieldPercent;


    public EnhancedScroller ScoreDetailsList;
    public PlayerPostGameExperienceCellView ScoreDetailsPrefab;

    /// <summary>
    /// Stays null until UpdateScoreDetailsList runs, so that call must come before the scroller
    /// asks for cells.
    /// </summary>
    private List<PlayerPostGameExperienceData> ScoreData;

    /// <summary>
    /// Hides both ready markers and the whole panel before any player is bound.
    /// </summary>
    void Awake()
    {
        if(isReadyToPlay != null)
            isReadyToPlay.gameObject.SetActive(false);

        if(IsNotReadyToPlay != null)
            IsNotReadyToPlay.gameObject.SetActive(false);

        canvasGroup = GetComponent<CanvasGroup>();

        if(canvasGroup != null)
        {
			canvasGroup.alpha = 0;
		}
    }

    /// <summary>
    /// Needs player to be set. It builds three rows from the player's KO and death counters, then
    /// the scroller reloads by calling back into the three delegate methods below.
    /// </summary>
    public void UpdateScoreDetailsList()
    {

        ScoreData = new List<PlayerPostGameExperienceData>();

        ScoreData.Add(new PlayerPostGameExperienceData("Eliminations:",
                                                    (player.GetNumberOfKOs()),
                                                    null, 0f));

        ScoreData.Add(new PlayerPostGameExperienceData("Eliminated:",
                                                    (player.GetDeathsFromOtherPlayer()),
                                                    null, 0f));

        ScoreData.Add(new PlayerPostGameExperienceData("Self-Destruct:",
                                                    (player.GetDeathsFromSelf()),
                                                    null, 0f));

        if(PlayerLeftEarlyImage != null)
            PlayerLeftEarlyImage.gameObject.SetActive(player.IsLeftGameEarly());

        // The delegate must be set before ReloadData, or the scroller has no source for its rows.
        this.ScoreDetailsList.Delegate = this;
        this.ScoreDetailsList.ReloadData();
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return ScoreData.Count;
    }

    /// <summary>
    /// Every row has the same height of 10, whatever its data.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 10;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Asks the scroller for a view of the prefab and fills it with the row at dataIndex.
        PlayerPostGameExperienceCellView cellView = ScoreDetailsList.GetCellView(ScoreDetailsPrefab) as PlayerPostGameExperienceCellView;

        cellView.SetData(ScoreData[dataIndex]);

        return cellView;
    }

	/// <summary>
	/// The bar starts full, matching LastHealthPercent's initial value of 1.
	/// </summary>
	void Start()
    {
        if(healthSlider != null)
            healthSlider.fillAmount = 1;
    }

	/// <summary>
	/// Drops every subscription so the player and character stop calling into a destroyed panel.
	/// </summary>
	void OnDestroy()
    {
        if(player != null)
        {
			player.RemovePlayerGameCharacterListener(this);
			player.RemovePlayerTotalScoreListener(this);
        }

        if(character != null)
            character.RemoveListener(this);
    }

	/// <summary>
	/// Only shows the panel and subscribes; the labels fill in when the player raises its update
	/// callbacks.
	/// </summary>
	public void RegisterPlayerWithUI(LordeNorPlayer player)
    {
        this.player = player;

        if(canvasGroup != null)
            canvasGroup.alpha = 1;

		// Removing before adding keeps exactly one subscription when the same player is registered
		// again.
		this.player.RemovePlayerTotalScoreListener(this);
		this.player.RemovePlayerGameCharacterListener(this);

		this.player.AddPlayerGameCharacterListener(this);
		this.player.AddPlayerTotalScoreListener(this);

        if(PlayerLeftEarlyImage != null)
            PlayerLeftEarlyImage.gameObject.SetActive(false);
	}

    /// <summary>
    /// With DontDisplay false the panel stays visible with its last values, but it no longer
    /// receives updates.
    /// </summary>
    public void UnRegisterPlayerWithUI(bool DontDisplay)
    {
        if(DontDisplay && canvasGroup != null)
            canvasGroup.alpha = 0;

        if(player != null)
        {
            player.RemovePlayerGameCharacterListener(this);
			player.RemovePlayerTotalScoreListener(this);
        }

        if(character != null)
            character.RemoveListener(this);

        player = null;
    }
	
	/// <summary>
	/// With no character the bar snaps to full; otherwise any running tween is stopped and a new
	/// one heads for the character's HealthPercent.
	/// </summary>
	public void NotifyGameCharacterListeners()
    {
		if(character == null)
        {
            healthSlider.fillAmount = 1;
			return;
        }

		// Stopping first keeps two tweens from writing fillAmount at once.
		StopAllCoroutines();

        if(healthSlider != null)
        {
            StopAllCoroutines();
            StartCoroutine(UpdateHealth(character.HealthPercent));
        }
	}

	/// <summary>
	/// Tweens the bar from LastHealthPercent to newAmnt over SpeedToUpdateHealthShield seconds.
	/// With 0.5 s and frames of 0.1 s, t runs 0.2, 0.4 … 1.0 over five frames. Mathf.Lerp clamps t,
	/// so an overshoot on the last frame lands exactly on newAmnt. LastHealthPercent is first set
	/// to what the bar shows, so an interrupted tween's successor goes on from where it stopped.
	/// </summary>
	IEnumerator UpdateHealth(float newAmnt)
    {
        float animationTime = 0f;
        LastHealthPercent = healthSlider.fillAmount;

        // An unchanged value skips the tween and leaves the animator flags as they are.
        if(LastHealthPercent != newAmnt)
        {
            if(DamageAnimator != null)
            {
                DamageAnimator.SetBool("IsLowHealth", false);
                
                // The damage flag is raised only when health drops, not when it rises.
                if(newAmnt < LastHealthPercent)
                    DamageAnimator.SetBool("IsTakingDamage", true);
            }
            
            while (animationTime < SpeedToUpdateHealthShield)
            {
                animationTime += Time.deltaTime;
                float lerpValue = animationTime / SpeedToUpdateHealthShield;
                healthSlider.fillAmount = Mathf.Lerp(LastHealthPercent, newAmnt, lerpValue);
                yield return null;
            }

            LastHealthPercent = newAmnt;

            if(DamageAnimator != null)
            {
                DamageAnimator.SetBool("IsTakingDamage", false);

                // Low health is flagged only once a tween finishes below 0.1, for example at 0.08;
                // a tween stopped part way leaves the flags for its successor to set.
                if(LastHealthPercent < .1f)
                    DamageAnimator.SetBool("IsLowHealth", true);
            }
        }
    }

	/// <summary>
	/// Refreshes every label from the player, then moves the character subscription to the player's
	/// current character or drops it when the player is dead.
	/// </summary>
	public void PlayerGameCharacterListeners()
    {
        if(player == null)
        {
            return;
        }

        if(nameValue != null)
        {
            this.nameValue.SetText(player.UserAccount_NetworkName);

            foreach(var value in nameValues)
            {
                value.text = player.UserAccount_NetworkName;
            }
        }

        // The marker is shown exactly when the player left early.
        bool hasLeftGame = player.IsLeftGameEarly();

        if(hasLeftGame)
        {
            if(PlayerLeftEarlyImage != null)
                PlayerLeftEarlyImage.gameObject.SetActive(true);
        }
        else if(PlayerLeftEarlyImage != null)
            PlayerLeftEarlyImage.gameObject.SetActive(false);

        if(playerLevel != null)
        {
            //If online multiplayer
            if(GameController.isOnlineMultiplayer)
                playerLevel.gameObject.SetActive(false);
            else
                playerLevel.gameObject.SetActive(false);
        }

        // A null sprite from the lookup leaves the previous icon in place.
        Sprite selectedSprite = CharacterBuilder.instance.GetPlayerToggleGroupIcon(player.GetSelectedCharacterName());

        if(selectedPlayerCharacter != null && selectedSprite != null)
            selectedPlayerCharacter.sprite = selectedSprite;


        // An empty character name keeps the previous sprite.
        if(CharacterSelectedImage != null && player.GetSelectedCharacterName() != string.Empty)
            CharacterSelectedImage.sprite = CharacterBuilder.instance.GetPlayerToggleGroupIcon(player.GetSelectedCharacterName());

        //Lobby Multiplayer
        if(GameController.isOnlineMultiplayer)
        {
            // The two markers are always set opposite to each other from the same ready flag.
            if(isReadyToPlay != null)
                isReadyToPlay.gameObject.SetActive(player.GetIsReadyToSpawn());
            
            if(IsNotReadyToPlay != null)
                IsNotReadyToPlay.gameObject.SetActive(!player.GetIsReadyToSpawn());
        }

        // Remove-then-add keeps a single subscription on the live character even if this runs many
        // times.
        if(player.isAlive)
        {
            character = player.gameCharacterScript;
            character.RemoveListener(this);
            character.AddListener(this);
        }
        else
        {
            // On death the tween stops, and the bar and LastHealthPercent return to 1 so the next
            // character's bar starts full.
            StopAllCoroutines();

            if(character != null)
            {
                if(healthSlider != null)
                    healthSlider.fillAmount = 1f;
                LastHealthPercent = 1f;

                character.RemoveListener(this);
            }

            character = null;
        }
    }

    public void NotifyPlayerScoreUpdated()
    {
        // Both texts need a bound player; each label is checked by Unity's object truth test,
        // which fails when it is unassigned.
        if(totalScore && player != null)
        {
		    totalScore.text = player.GetTotalScore().ToString();
        }
        
        if(PlayerGamePlacement && player != null)
        {
            PlayerGamePlacement.text = player.PlacementInCurrentGame.ToString();
        }
    }
}
