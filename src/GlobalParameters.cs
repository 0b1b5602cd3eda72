/// <summary>
/// Game-wide constants: the fighter update rate, the classic-mode scoring, the analytics keys and
/// the protocol versions that decide which players and server scripts can talk to each other.
/// </summary>
public static class GlobalParameters
{
	/// <summary>
	/// Every fighter runs its state machine this many times per simulated second.
	/// </summary>
	public const int CharacterSuperUpdatesPerSecond = 60;

	// Classic mode: points for each KO, and for each death by another player or by falling off
	// alone. Deaths never add points.
	public const int GameModeClassic_PointsKO = 100;
	public const int GameModeClassic_PointsDeathByOther = -50;
	public const int GameModeClassic_PointsDeathBySelf = -100;

	/// <summary>
	/// Debug switch for recording animations: no AI players and no end-of-match time-out.
	/// </summary>
	public static bool IsGameAnimationCreateMode = false;

	// Analytics parameter keys sent with the game start event.
	public const string GAME_LEVEL = "game_level";
	public const string GAME_ONLINE = "game_online";
	public const string GAME_PLAYERCOUNT = "game_playercount";
	public const string GAME_SELECTEDCHAR = "game_selectedchar";

	// Analytics screen names.
	public const string SCREEN_TUTORIAL = "tutorial";
	public const string SCREEN_GAMEREPLAY = "game_replay";

	/// <summary>
	/// Game mode name passed to the game over cloud script.
	/// </summary>
	public const string GameModeClassic = "Classic";

	/// <summary>
	/// Sent as the real-time room variant, so only players on the same version are matched. Must
	/// not be negative.
	/// </summary>
	public const int MultiplayerProtocolVersion = 1;

	/// <summary>
	/// Sent to the cloud scripts, which can refuse clients that are too old.
	/// </summary>
	public const int PlayfabProtocolVersion = 1;
}
