using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fighter itself, on the root of every fighter prefab next to its state machine: health and
/// the damage taken, who hit it last, the name tag above it, its projectile pool and its bot
/// brain. The owning LordeNorPlayer spawns it, resets it and decides when it is knocked out (by
/// leaving the level bounds).
/// </summary>
public class LordeNorGameCharacter : MonoBehaviour
{
	public float maxHealth = 500f;
	private float health;

	[HideInInspector]
	public LordeNorPlayerMachineWithStates playerMachine;

	/// <summary>
	/// The player slot that owns this fighter; set by the player when it spawns the fighter.
	/// </summary>
	[HideInInspector]
	public LordeNorPlayer MyPlayer;

	/// <summary>
	/// Set by every hit and cleared when the fighter is back in control (idle or running), so a
	/// KO with no attacker recorded counts as a self KO.
	/// </summary>
	[HideInInspector]
	public LordeNorPlayer lastPlayerToDealMeDamage;

	// Name tag. The player moves the canvas out of the fighter onto the runtime canvas while the
	// fighter lives, and back in when it is knocked out.
	public GameObject AbovePlayerInfoCanvas;
	public TextMeshProUGUI PlayerNameIndicator;
	public Image PlayerNameArrow;

	/// <summary>
	/// Pool of this fighter's projectiles and effects. Found below the fighter if not set.
	/// </summary>
	public ObjectPool ObjectPool;

	public string GameCharacterName
	{
		get;
		set;
	}

	private List<GameCharacterUpdateListener> listeners;

	private PlayerCharacterAIHelper AIHelper;
	private float AIBlackBoardDelta;

	private Vector3 AbovePlayerInfoCanvasOffset;

	/// <summary>
	/// The bot blackboard of this fighter; considerations read the target's node through it.
	/// </summary>
	public AIBlackboard AIBlackboard
	{
		get
		{
			if (AIHelper == null)
			{
				AIHelper = GetComponent<PlayerCharacterAIHelper>();
			}
			return AIHelper.Blackboard;
		}
	}

	public float HealthPercent
	{
		get
		{
			return health / maxHealth;
		}
	}

	/// <summary>
	/// The pool must know its owner before its Start builds the clones, because each clone
	/// registers with it then.
	/// </summary>
	void Awake()
	{
		playerMachine = GetComponent<LordeNorPlayerMachineWithStates>();
		AIHelper = GetComponent<PlayerCharacterAIHelper>();
		listeners = new List<GameCharacterUpdateListener>();
		health = maxHealth;

		if (ObjectPool == null)
		{
			ObjectPool = GetComponentInChildren<ObjectPool>(true);
		}

		if (ObjectPool != null)
		{
			ObjectPool.gameCharacterOwning = this;
		}

		if (AbovePlayerInfoCanvas != null)
		{
			AbovePlayerInfoCanvasOffset = AbovePlayerInfoCanvas.transform.position - transform.position;
		}
	}

	/// <summary>
	/// Runs once per fighter object, after every Awake (the machine has filled its bot moves by
	/// then). The object is kept and reused across respawns, so the bot brain is set up only once.
	/// </summary>
	void Start()
	{
		if (AIHelper != null)
		{
			NavMeshGrid navGrid = null;
			if (GameController.AILevelHelperInstance != null)
			{
				navGrid = GameController.AILevelHelperInstance.NavMeshGrid;
			}
			AIHelper.Init(this, navGrid);
		}
	}

	/// <summary>
	/// Refreshes the bot blackboard (this fighter's node and its moves' influences) as many times a
	/// second as the difficulty asks, the same catch-up loop projectiles use. Only where the level
	/// grid was built, which is offline.
	/// </summary>
	void FixedUpdate()
	{
		if (AIHelper == null || AIHelper.Blackboard.NavGrid == null || AIHelper.Blackboard.NavGrid.Nodes == null)
		{
			return;
		}

		float AIBlackBoardDeltaTime = 1f / GlobalAIHelper.Instance.currentDifficulty.NumUpdateIMapInfoPerSecond;
		AIBlackBoardDelta += Time.deltaTime;
		while (AIBlackBoardDelta > AIBlackBoardDeltaTime)
		{
			// The location is read by the node update, so it is written first.
			AIHelper.Blackboard.CharacterTransformLocation = transform.position;
			AIHelper.Blackboard.UpdateAllInfo();
			AIBlackBoardDelta -= AIBlackBoardDeltaTime;
		}
	}

	/// <summary>
	/// Keeps the name tag over the fighter while it sits on the runtime canvas, at the offset it
	/// had in the prefab.
	/// </summary>
	void LateUpdate()
	{
		if (AbovePlayerInfoCanvas != null && !AbovePlayerInfoCanvas.transform.IsChildOf(transform))
		{
			AbovePlayerInfoCanvas.transform.position = transform.position + AbovePlayerInfoCanvasOffset;
		}
	}

	/// <summary>
	/// Places the fighter on the ground below the position, facing the centre of the level, and
	/// starts the spawning state (briefly untouchable).
	/// </summary>
	public void Spawn(Vector2 position)
	{
		playerMachine.controller.SetInitialPosition(position);
		playerMachine.currentState = PlayerStates.Spawning;
	}

	/// <summary>
	/// Full health, no attacker on record, and a machine back to its starting values.
	/// </summary>
	public void ResetGameCharacter()
	{
		health = maxHealth;
		lastPlayerToDealMeDamage = null;
		playerMachine.ResetPlayerMachine();
		NotifyListeners();
	}

	public float GetHealthValue()
	{
		return health;
	}

	/// <summary>
	/// Health never drops below 0. A fighter with no health left is not out: it is launched
	/// hardest by the next hits, and is knocked out when it leaves the level.
	/// </summary>
	public void TakeDamage(float damage, LordeNorPlayer fromPlayer)
	{
		health = Mathf.Max(0f, health - damage);
		lastPlayerToDealMeDamage = fromPlayer;
		NotifyListeners();
	}

	/// <summary>
	/// A listener is registered once however often it is added.
	/// </summary>
	public void AddListener(GameCharacterUpdateListener listener)
	{
		if (!listeners.Contains(listener))
		{
			listeners.Add(listener);
		}
	}

	public void RemoveListener(GameCharacterUpdateListener listener)
	{
		listeners.Remove(listener);
	}

	/// <summary>
	/// Works on a copy, so a listener may remove itself while being told.
	/// </summary>
	private void NotifyListeners()
	{
		foreach (GameCharacterUpdateListener listener in listeners.ToArray())
		{
			listener.NotifyGameCharacterListeners();
		}
	}
}
