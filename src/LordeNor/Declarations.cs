/*
 * Declares constants, enums, interfaces, delegates and plain data structs shared across the game,
 * grouped under several namespaces that mirror the libraries they sit beside: Google Play Games,
 * Chartboost, the board feedback API, the 2D camera, Google Mobile Ads and the scroller. None of
 * these types holds logic, so no data or control flows through them here. They only fix the names,
 * signatures and integer values that the rest of the program agrees on. Enums without explicit
 * numbers count up from 0 in declaration order, so reordering or inserting members changes the
 * value behind every later name.
 */
using UnityEngine;

namespace LordeNor
{
    /// <summary>
    /// Holds the achievement and leaderboard ID strings that the game passes to Google Play Games
    /// services when unlocking achievements or posting scores.
    /// </summary>
    public static class GPGSIDs
    {
        /// <summary>
        /// Fields declared const are copied into each call site at compile time, so changing an ID
        /// takes effect only after every assembly that reads it is rebuilt.
        /// </summary>
        public const string achievement_earth_shattering = "YOUR_ACHIEVEMENT_ID_EARTH_SHATTERING";
        public const string achievement_fighting_fire_with_fire = "YOUR_ACHIEVEMENT_ID_FIGHTING_FIRE_WITH_FIRE";
        public const string achievement_see_ya_wouldnt_wanna_theia = "YOUR_ACHIEVEMENT_ID_SEE_YA_WOULDNT_WANNA_THEIA";
        public const string achievement_welcome_to_taldeto_brawl_masters = "YOUR_ACHIEVEMENT_ID_WELCOME_TO_TALDETO_BRAWL_MASTERS";
        public const string achievement_harnessing_your_energy = "YOUR_ACHIEVEMENT_ID_HARNESSING_YOUR_ENERGY";
        public const string achievement_it_doesnt_get_more_powerful_than_this = "YOUR_ACHIEVEMENT_ID_IT_DOESNT_GET_MORE_POWERFUL_THAN_THIS";
        /// <summary>
        /// Leaderboard IDs sit among the achievement IDs; the "leaderboard_" and "achievement_"
        /// prefixes are the only way to tell the two kinds apart here.
        /// </summary>
        public const string leaderboard_xp = "YOUR_LEADERBOARD_ID_XP";
        public const string achievement_take_me_to_your_leader = "YOUR_ACHIEVEMENT_ID_TAKE_ME_TO_YOUR_LEADER";
        public const string achievement_birds_of_a_feather_flock_together = "YOUR_ACHIEVEMENT_ID_BIRDS_OF_A_FEATHER_FLOCK_TOGETHER";
        public const string achievement_there_can_only_be_one_captain_to_a_ship = "YOUR_ACHIEVEMENT_ID_THERE_CAN_ONLY_BE_ONE_CAPTAIN_TO_A_SHIP";
        public const string achievement_prometheus_mastery = "YOUR_ACHIEVEMENT_ID_PROMETHEUS_MASTERY";
        public const string achievement_breaking_ground = "YOUR_ACHIEVEMENT_ID_BREAKING_GROUND";
        public const string achievement_theia_mastery = "YOUR_ACHIEVEMENT_ID_THEIA_MASTERY";
        public const string achievement_my_knight_in_shining_armor = "YOUR_ACHIEVEMENT_ID_MY_KNIGHT_IN_SHINING_ARMOR";
        public const string leaderboard_eliminations = "YOUR_LEADERBOARD_ID_ELIMINATIONS";
        public const string leaderboard_matches_played = "YOUR_LEADERBOARD_ID_MATCHES_PLAYED";
        public const string achievement_kratos_mastery = "YOUR_ACHIEVEMENT_ID_KRATOS_MASTERY";
        public const string achievement_crossing_over_the_brigadier_bridge = "YOUR_ACHIEVEMENT_ID_CROSSING_OVER_THE_BRIGADIER_BRIDGE";
        public const string achievement_atlas_mastery = "YOUR_ACHIEVEMENT_ID_ATLAS_MASTERY";
        public const string achievement_who_decided_it_would_be_pronounced_kernal = "YOUR_ACHIEVEMENT_ID_WHO_DECIDED_IT_WOULD_BE_PRONOUNCED_KERNAL";
        public const string achievement_every_army_needs_a_leader_in_general = "YOUR_ACHIEVEMENT_ID_EVERY_ARMY_NEEDS_A_LEADER_IN_GENERAL";
        public const string achievement_its_a_bird_its_a_pla_nope_its_just_a_bird = "YOUR_ACHIEVEMENT_ID_ITS_A_BIRD_ITS_A_PLA_NOPE_ITS_JUST_A_BIRD";
    }
}
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Anything returned from an asynchronous Google Play services call exposes its completion
    /// status through getStatus.
    /// </summary>
    public interface Result
    {
        Status getStatus();
    }
    /// <summary>
    /// The constraint R : Result means every callback payload can report its status, so onResult
    /// can check success before reading the typed result.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }

}
namespace Com.Google.Android.Gms.Games.Stats
{

    public interface Stats
    {

        /// <summary>
        /// Passing the result type as the generic argument means the caller receives a typed
        /// pending result for the player-statistics load and not a bare Result.
        /// </summary>
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);

    }

    /// <summary>
    /// Inherits getStatus from Result, so callers can check the load's status before asking it for
    /// player statistics.
    /// </summary>
    public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
    {

        PlayerStats getPlayerStats();

    }
}
namespace ChartboostSDK
{
    /// <summary>
    /// Values are fixed explicitly, so each name keeps its integer when crossing into native ad-SDK
    /// code regardless of declaration order.
    /// </summary>
    public enum CBClickError : int
    {
        UriInvalid = 0,
        UriUnrecognized = 1,
        AgeGateFailure = 2,
        Internal = 3,
    }

    /// <summary>
    /// Numbering starts at 1, so a zero-initialised field of this type holds 0, which matches no
    /// named member.
    /// </summary>
    public enum CBLevelType : int
    {
        HIGHEST_LEVEL_REACHED = 1,
        CURRENT_AREA = 2,
        CHARACTER_LEVEL = 3,
        OTHER_SEQUENTIAL = 4,
        OTHER_NONSEQUENTIAL = 5,
    }

    /// <summary>
    /// Ignore is 0, so it is what an unset field of this type holds.
    /// </summary>
    public enum CBStatusBarBehavior : int
    {
        Ignore = 0,
        RespectButtons = 1,
        Respect = 2,
    }
}
namespace EasyFeedback.APIs
{
    public enum AccessibilityLevel : int
    {
        disabled = 0,
        members = 1,
        observers = 2,
        org = 3,
        @public = 4,
    }

    /// <summary>
    /// Serializable lets Unity serialize the struct's public array together with its owner; an
    /// unassigned array field stays null until something fills it.
    /// </summary>
    [System.Serializable]
    public struct BoardCollection
    {
        public Board[] boards;
    }

    public enum CardAgeMode : int
    {
        regular = 0,
        pirate = 1,
    }

    public enum Invitations : int
    {
        admins = 0,
        members = 1,
    }

    [System.Serializable]
    public struct LabelCollection
    {
        public Label[] labels;
    }

    /// <summary>
    /// One string per label colour, so the colour acts as the key and the field value as that
    /// label's display name.
    /// </summary>
    [System.Serializable]
    public struct LabelNames
    {
        public string green;
        public string yellow;
        public string orange;
        public string red;
        public string purple;
        public string blue;
        public string sky;
        public string lime;
    }

    [System.Serializable]
    public struct ListCollection
    {
        public List[] lists;
    }

    public enum PermissionLevel : int
    {
        org = 0,
        @private = 1,
        @public = 2,
    }

    /// <summary>
    /// Nearly every field is nullable, so a preference that was never set stays null and remains
    /// distinct from an explicit false or a zero enum value.
    /// </summary>
    [System.Serializable]
    public struct Prefs
    {
        /// <summary>
        /// PermissionLevel.org is 0, so a non-null value of 0 still means org and not unset; only
        /// null marks the field as absent.
        /// </summary>
        public PermissionLevel? permissionLevel;
        public AccessibilityLevel? voting;
        public AccessibilityLevel? comments;
        public Invitations? invitations;
        public bool? selfJoin;
        public bool? cardCovers;
        public CardAgeMode? cardAging;
        public bool? calendarFeedEnabled;
        public string background;
        /// <summary>
        /// Typed as object, so any value, including null, can be stored here, and readers must cast
        /// it before use.
        /// </summary>
        public object backgroundImage;
        public object backgroundImageScaled;
        public bool? backgroundTile;
        public string backgroundBrightness;
        public string backgroundColor;
        public bool? canBePublic;
        public bool? canBeOrg;
        public bool? canBePrivate;
        public bool? canInvite;
    }

    /// <summary>
    /// Wraps a single bool in a struct, giving it a serializable container that a lone bool would
    /// lack.
    /// </summary>
    [System.Serializable]
    public struct Subscribed
    {
        public bool _value;
    }
}
namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>
    /// None is 0, making it the default when nothing is chosen; Floor, Ceil and Round name the
    /// rounding applied to a scale value.
    /// </summary>
    public enum AutoScaleMode : int
    {
        None = 0,
        Floor = 1,
        Ceil = 2,
        Round = 3,
    }

    /// <summary>
    /// Each layer carries its own frequency range and per-axis amplitudes, so several layers can be
    /// combined into one constant shake.
    /// </summary>
    [System.Serializable]
    public struct ConstantShakeLayer
    {
        /// <summary>
        /// The Vector2 holds two numbers for the slider, limited in the inspector to between 0.001
        /// and 10, which keeps both above zero.
        /// </summary>
        [MinMaxSlider(0.001f, 10f)]
        public Vector2 Frequency;

        /// <summary>
        /// Unity's Range attribute limits only inspector edits to 0–100; values assigned from code
        /// are not clamped.
        /// </summary>
        [Range(0f, 100f)]
        public float AmplitudeHorizontal;

        [Range(0f, 100f)]
        public float AmplitudeVertical;

        [Range(0f, 100f)]
        public float AmplitudeDepth;
    }

    public enum ContentFitterMode : int
    {
        AspectRatio = 0,
        FixedWidth = 1,
        FixedHeight = 2,
    }

    public enum EaseType : int
    {
        EaseInOut = 0,
        EaseOut = 1,
        EaseIn = 2,
        Linear = 3,
    }

    public enum FollowMode : int
    {
        BothAxis = 0,
        HorizontalAxis = 1,
        VerticalAxis = 2,
    }

    /// <summary>
    /// Each camera hook below pairs one per-frame method with an integer order property, which lets
    /// the owner run several implementers in a set sequence.
    /// </summary>
    public interface IPositionDeltaChanger
    {
        /// <summary>
        /// Receives the frame's unmodified movement delta and returns the delta to apply, so an
        /// implementer can scale, clamp or zero it.
        /// </summary>
        Vector3 AdjustDelta(float deltaTime, Vector3 originalDelta);
        int PDCOrder { get; set; }
    }

    /// <summary>
    /// Unlike the delta changer, returns a full replacement position, so its result overrides
    /// whatever the movement step produced.
    /// </summary>
    public interface IPositionOverrider
    {
        Vector3 OverridePosition(float deltaTime, Vector3 originalPosition);
        int POOrder { get; set; }
    }

    /// <summary>
    /// PostMove gets only deltaTime and returns nothing, so it can react to the camera's final
    /// state but not change the computed movement through a return value.
    /// </summary>
    public interface IPostMover
    {
        void PostMove(float deltaTime);
        int PMOrder { get; set; }
    }

    /// <summary>
    /// Mirrors IPostMover with PreMove and its own order property name, PrMOrder, for the step
    /// before movement.
    /// </summary>
    public interface IPreMover
    {
        void PreMove(float deltaTime);
        int PrMOrder { get; set; }
    }

    /// <summary>
    /// Adjusts a size change (originalDelta) and returns the new one, paralleling AdjustDelta for
    /// position.
    /// </summary>
    public interface ISizeDeltaChanger
    {
        float AdjustSize(float deltaTime, float originalDelta);
        int SDCOrder { get; set; }
    }

    /// <summary>
    /// Returns the size to use outright, paralleling OverridePosition.
    /// </summary>
    public interface ISizeOverrider
    {
        float OverrideSize(float deltaTime, float originalSize);
        int SOOrder { get; set; }
    }

    public enum MovementAxis : int
    {
        XY = 0,
        XZ = 1,
        YZ = 2,
    }

    /// <summary>
    /// Four corner points from which rays can be cast; all fields start at Vector3.zero until set.
    /// </summary>
    public struct RaycastOrigins
    {
        public Vector3 TopRight;
        public Vector3 TopLeft;
        public Vector3 BottomRight;
        public Vector3 BottomLeft;
    }

    public enum TransitionFXDirection : int
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum TransitionFXSide : int
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3,
    }

    /// <summary>
    /// Each value names a transition shader; Fade is 0 and so the default.
    /// </summary>
    public enum TransitionsFXShaders : int
    {
        Fade = 0,
        Circle = 1,
        Shutters = 2,
        Wipe = 3,
        Blinds = 4,
        Texture = 5,
    }

    public enum TriggerRailsMode : int
    {
        Disable = 0,
        Enable = 1,
    }

    public enum TriggerShape : int
    {
        CIRCLE = 0,
        RECTANGLE = 1,
    }

    /// <summary>
    /// LateUpdate is 0, so it is used when nothing else is chosen; ManualUpdate names a mode in
    /// which the owner calls the update itself.
    /// </summary>
    public enum UpdateType : int
    {
        LateUpdate = 0,
        FixedUpdate = 1,
        ManualUpdate = 2,
    }
}
namespace Com.LuisPedroFonseca.ProCamera2D.TopDownShooter
{
    public enum DoorDirection : int
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3,
    }
}
namespace GoogleMobileAds.Api
{
    public enum Gender : int
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
    }

    public enum NativeAdType : int
    {
        CustomTemplate = 0,
    }
}
namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// Event delegates for the scroller: each passes the affected cell view or the scroller plus
    /// the value that changed.
    /// </summary>
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

    public delegate void CellViewWillRecycleDelegate(EnhancedScrollerCellView cellView);

    /// <summary>
    /// Passes both a Vector2 and a float position, so a handler can use either form of the same
    /// scroll.
    /// </summary>
    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);

    public delegate void ScrollerScrollingChangedDelegate(EnhancedScroller scroller, bool scrolling);

    /// <summary>
    /// Supplies both cellIndex and dataIndex because the visible cell index and the data index are
    /// passed as separate values.
    /// </summary>
    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);

    public delegate void ScrollerTweeningChangedDelegate(EnhancedScroller scroller, bool tweening);
}
namespace EnhancedScrollerDemos.CellEvents
{
    /// <summary>
    /// Two click callbacks that differ only in payload: one carries an int, the other a string.
    /// </summary>
    public delegate void CellButtonIntegerClickedDelegate(int value);

    public delegate void CellButtonTextClickedDelegate(string value);
}
namespace EnhancedScrollerDemos.SelectionDemo
{
    /// <summary>
    /// SelectedChangedDelegate reports only the new flag; SelectedDelegate hands over the cell view
    /// that was selected.
    /// </summary>
    public delegate void SelectedChangedDelegate(bool val);

    public delegate void SelectedDelegate(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView);
}
namespace GoogleMobileAds.Common
{

    using System;
    using GoogleMobileAds.Api;
    /// <summary>
    /// Uses standard EventHandler&lt;T&gt; events, so each subscriber receives the sender plus
    /// typed arguments for a load failure or a loaded custom template ad.
    /// </summary>
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Results arrive through the events above and not through a return value, so handlers must
        /// be attached before LoadAd is called.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}



/// <summary>
/// None through Punished cover 0–11; after them come five blocks of 60 states each, for a total of
/// 312 members and a highest value of 311.
/// </summary>
public enum PlayerStates
{
/// <summary>
/// Being 0, None is what default(PlayerStates) and any unset field hold.
/// </summary>
None,
MoveCancelled,
ServerLag,
Idle,
Taunt,
Spawning,
Run,
Fall,
FallNeutral_EndDowntime,
FallTilt_EndDowntime,
WallHang,
Punished,
/// <summary>
/// Each move comes as a triple of _StartDowntime, the move, and _EndDowntime; ten directions (five
/// grounded, five InAir) times Tap and Hold gives 60 states per block, so Primary spans 12–71.
/// </summary>
PrimaryNeutralTap_StartDowntime,
PrimaryNeutralTap,
PrimaryNeutralTap_EndDowntime,
PrimaryNeutralHold_StartDowntime,
PrimaryNeutralHold,
PrimaryNeutralHold_EndDowntime,
PrimaryUpTap_StartDowntime,
PrimaryUpTap,
PrimaryUpTap_EndDowntime,
PrimaryUpHold_StartDowntime,
PrimaryUpHold,
PrimaryUpHold_EndDowntime,
PrimaryDownTap_StartDowntime,
PrimaryDownTap,
PrimaryDownTap_EndDowntime,
PrimaryDownHold_StartDowntime,
PrimaryDownHold,
PrimaryDownHold_EndDowntime,
PrimaryFrontTiltTap_StartDowntime,
PrimaryFrontTiltTap,
PrimaryFrontTiltTap_EndDowntime,
PrimaryFrontTiltHold_StartDowntime,
PrimaryFrontTiltHold,
PrimaryFrontTiltHold_EndDowntime,
PrimaryRearTiltTap_StartDowntime,
PrimaryRearTiltTap,
PrimaryRearTiltTap_EndDowntime,
PrimaryRearTiltHold_StartDowntime,
PrimaryRearTiltHold,
PrimaryRearTiltHold_EndDowntime,
PrimaryInAirNeutralTap_StartDowntime,
PrimaryInAirNeutralTap,
PrimaryInAirNeutralTap_EndDowntime,
PrimaryInAirNeutralHold_StartDowntime,
PrimaryInAirNeutralHold,
PrimaryInAirNeutralHold_EndDowntime,
PrimaryInAirUpTap_StartDowntime,
PrimaryInAirUpTap,
PrimaryInAirUpTap_EndDowntime,
PrimaryInAirUpHold_StartDowntime,
PrimaryInAirUpHold,
PrimaryInAirUpHold_EndDowntime,
PrimaryInAirDownTap_StartDowntime,
PrimaryInAirDownTap,
PrimaryInAirDownTap_EndDowntime,
PrimaryInAirDownHold_StartDowntime,
PrimaryInAirDownHold,
PrimaryInAirDownHold_EndDowntime,
PrimaryInAirFrontTiltTap_StartDowntime,
PrimaryInAirFrontTiltTap,
PrimaryInAirFrontTiltTap_EndDowntime,
PrimaryInAirFrontTiltHold_StartDowntime,
PrimaryInAirFrontTiltHold,
PrimaryInAirFrontTiltHold_EndDowntime,
PrimaryInAirRearTiltTap_StartDowntime,
PrimaryInAirRearTiltTap,
PrimaryInAirRearTiltTap_EndDowntime,
PrimaryInAirRearTiltHold_StartDowntime,
PrimaryInAirRearTiltHold,
PrimaryInAirRearTiltHold_EndDowntime,
/// <summary>
/// Alt spans 72–131: 12 plus 60 for the Primary block puts AltNeutralTap_StartDowntime at 72.
/// </summary>
AltNeutralTap_StartDowntime,
AltNeutralTap,
AltNeutralTap_EndDowntime,
AltNeutralHold_StartDowntime,
AltNeutralHold,
AltNeutralHold_EndDowntime,
AltUpTap_StartDowntime,
AltUpTap,
AltUpTap_EndDowntime,
AltUpHold_StartDowntime,
AltUpHold,
AltUpHold_EndDowntime,
AltDownTap_StartDowntime,
AltDownTap,
AltDownTap_EndDowntime,
AltDownHold_StartDowntime,
AltDownHold,
AltDownHold_EndDowntime,
AltFrontTiltTap_StartDowntime,
AltFrontTiltTap,
AltFrontTiltTap_EndDowntime,
AltFrontTiltHold_StartDowntime,
AltFrontTiltHold,
AltFrontTiltHold_EndDowntime,
AltRearTiltTap_StartDowntime,
AltRearTiltTap,
AltRearTiltTap_EndDowntime,
AltRearTiltHold_StartDowntime,
AltRearTiltHold,
AltRearTiltHold_EndDowntime,
AltInAirNeutralTap_StartDowntime,
AltInAirNeutralTap,
AltInAirNeutralTap_EndDowntime,
AltInAirNeutralHold_StartDowntime,
AltInAirNeutralHold,
AltInAirNeutralHold_EndDowntime,
AltInAirUpTap_StartDowntime,
AltInAirUpTap,
AltInAirUpTap_EndDowntime,
AltInAirUpHold_StartDowntime,
AltInAirUpHold,
AltInAirUpHold_EndDowntime,
AltInAirDownTap_StartDowntime,
AltInAirDownTap,
AltInAirDownTap_EndDowntime,
AltInAirDownHold_StartDowntime,
AltInAirDownHold,
AltInAirDownHold_EndDowntime,
AltInAirFrontTiltTap_StartDowntime,
AltInAirFrontTiltTap,
AltInAirFrontTiltTap_EndDowntime,
AltInAirFrontTiltHold_StartDowntime,
AltInAirFrontTiltHold,
AltInAirFrontTiltHold_EndDowntime,
AltInAirRearTiltTap_StartDowntime,
AltInAirRearTiltTap,
AltInAirRearTiltTap_EndDowntime,
AltInAirRearTiltHold_StartDowntime,
AltInAirRearTiltHold,
AltInAirRearTiltHold_EndDowntime,
/// <summary>
/// Defense spans 132–191, following the same 60-state layout.
/// </summary>
DefenseNeutralTap_StartDowntime,
DefenseNeutralTap,
DefenseNeutralTap_EndDowntime,
DefenseNeutralHold_StartDowntime,
DefenseNeutralHold,
DefenseNeutralHold_EndDowntime,
DefenseUpTap_StartDowntime,
DefenseUpTap,
DefenseUpTap_EndDowntime,
DefenseUpHold_StartDowntime,
DefenseUpHold,
DefenseUpHold_EndDowntime,
DefenseDownTap_StartDowntime,
DefenseDownTap,
DefenseDownTap_EndDowntime,
DefenseDownHold_StartDowntime,
DefenseDownHold,
DefenseDownHold_EndDowntime,
DefenseFrontTiltTap_StartDowntime,
DefenseFrontTiltTap,
DefenseFrontTiltTap_EndDowntime,
DefenseFrontTiltHold_StartDowntime,
DefenseFrontTiltHold,
DefenseFrontTiltHold_EndDowntime,
DefenseRearTiltTap_StartDowntime,
DefenseRearTiltTap,
DefenseRearTiltTap_EndDowntime,
DefenseRearTiltHold_StartDowntime,
DefenseRearTiltHold,
DefenseRearTiltHold_EndDowntime,
DefenseInAirNeutralTap_StartDowntime,
DefenseInAirNeutralTap,
DefenseInAirNeutralTap_EndDowntime,
DefenseInAirNeutralHold_StartDowntime,
DefenseInAirNeutralHold,
DefenseInAirNeutralHold_EndDowntime,
DefenseInAirUpTap_StartDowntime,
DefenseInAirUpTap,
DefenseInAirUpTap_EndDowntime,
DefenseInAirUpHold_StartDowntime,
DefenseInAirUpHold,
DefenseInAirUpHold_EndDowntime,
DefenseInAirDownTap_StartDowntime,
DefenseInAirDownTap,
DefenseInAirDownTap_EndDowntime,
DefenseInAirDownHold_StartDowntime,
DefenseInAirDownHold,
DefenseInAirDownHold_EndDowntime,
DefenseInAirFrontTiltTap_StartDowntime,
DefenseInAirFrontTiltTap,
DefenseInAirFrontTiltTap_EndDowntime,
DefenseInAirFrontTiltHold_StartDowntime,
DefenseInAirFrontTiltHold,
DefenseInAirFrontTiltHold_EndDowntime,
DefenseInAirRearTiltTap_StartDowntime,
DefenseInAirRearTiltTap,
DefenseInAirRearTiltTap_EndDowntime,
DefenseInAirRearTiltHold_StartDowntime,
DefenseInAirRearTiltHold,
DefenseInAirRearTiltHold_EndDowntime,
/// <summary>
/// Jump spans 192–251.
/// </summary>
JumpNeutralTap_StartDowntime,
JumpNeutralTap,
JumpNeutralTap_EndDowntime,
JumpNeutralHold_StartDowntime,
JumpNeutralHold,
JumpNeutralHold_EndDowntime,
JumpUpTap_StartDowntime,
JumpUpTap,
JumpUpTap_EndDowntime,
JumpUpHold_StartDowntime,
JumpUpHold,
JumpUpHold_EndDowntime,
JumpDownTap_StartDowntime,
JumpDownTap,
JumpDownTap_EndDowntime,
JumpDownHold_StartDowntime,
JumpDownHold,
JumpDownHold_EndDowntime,
JumpFrontTiltTap_StartDowntime,
JumpFrontTiltTap,
JumpFrontTiltTap_EndDowntime,
JumpFrontTiltHold_StartDowntime,
JumpFrontTiltHold,
JumpFrontTiltHold_EndDowntime,
JumpRearTiltTap_StartDowntime,
JumpRearTiltTap,
JumpRearTiltTap_EndDowntime,
JumpRearTiltHold_StartDowntime,
JumpRearTiltHold,
JumpRearTiltHold_EndDowntime,
JumpInAirNeutralTap_StartDowntime,
JumpInAirNeutralTap,
JumpInAirNeutralTap_EndDowntime,
JumpInAirNeutralHold_StartDowntime,
JumpInAirNeutralHold,
JumpInAirNeutralHold_EndDowntime,
JumpInAirUpTap_StartDowntime,
JumpInAirUpTap,
JumpInAirUpTap_EndDowntime,
JumpInAirUpHold_StartDowntime,
JumpInAirUpHold,
JumpInAirUpHold_EndDowntime,
JumpInAirDownTap_StartDowntime,
JumpInAirDownTap,
JumpInAirDownTap_EndDowntime,
JumpInAirDownHold_StartDowntime,
JumpInAirDownHold,
JumpInAirDownHold_EndDowntime,
JumpInAirFrontTiltTap_StartDowntime,
JumpInAirFrontTiltTap,
JumpInAirFrontTiltTap_EndDowntime,
JumpInAirFrontTiltHold_StartDowntime,
JumpInAirFrontTiltHold,
JumpInAirFrontTiltHold_EndDowntime,
JumpInAirRearTiltTap_StartDowntime,
JumpInAirRearTiltTap,
JumpInAirRearTiltTap_EndDowntime,
JumpInAirRearTiltHold_StartDowntime,
JumpInAirRearTiltHold,
JumpInAirRearTiltHold_EndDowntime,
/// <summary>
/// Ultimate spans 252–311; UltimateInAirRearTiltHold_EndDowntime is 252 + 59 = 311.
/// </summary>
UltimateNeutralTap_StartDowntime,
UltimateNeutralTap,
UltimateNeutralTap_EndDowntime,
UltimateNeutralHold_StartDowntime,
UltimateNeutralHold,
UltimateNeutralHold_EndDowntime,
UltimateUpTap_StartDowntime,
UltimateUpTap,
UltimateUpTap_EndDowntime,
UltimateUpHold_StartDowntime,
UltimateUpHold,
UltimateUpHold_EndDowntime,
UltimateDownTap_StartDowntime,
UltimateDownTap,
UltimateDownTap_EndDowntime,
UltimateDownHold_StartDowntime,
UltimateDownHold,
UltimateDownHold_EndDowntime,
UltimateFrontTiltTap_StartDowntime,
UltimateFrontTiltTap,
UltimateFrontTiltTap_EndDowntime,
UltimateFrontTiltHold_StartDowntime,
UltimateFrontTiltHold,
UltimateFrontTiltHold_EndDowntime,
UltimateRearTiltTap_StartDowntime,
UltimateRearTiltTap,
UltimateRearTiltTap_EndDowntime,
UltimateRearTiltHold_StartDowntime,
UltimateRearTiltHold,
UltimateRearTiltHold_EndDowntime,
UltimateInAirNeutralTap_StartDowntime,
UltimateInAirNeutralTap,
UltimateInAirNeutralTap_EndDowntime,
UltimateInAirNeutralHold_StartDowntime,
UltimateInAirNeutralHold,
UltimateInAirNeutralHold_EndDowntime,
UltimateInAirUpTap_StartDowntime,
UltimateInAirUpTap,
UltimateInAirUpTap_EndDowntime,
UltimateInAirUpHold_StartDowntime,
UltimateInAirUpHold,
UltimateInAirUpHold_EndDowntime,
UltimateInAirDownTap_StartDowntime,
UltimateInAirDownTap,
UltimateInAirDownTap_EndDowntime,
UltimateInAirDownHold_StartDowntime,
UltimateInAirDownHold,
UltimateInAirDownHold_EndDowntime,
UltimateInAirFrontTiltTap_StartDowntime,
UltimateInAirFrontTiltTap,
UltimateInAirFrontTiltTap_EndDowntime,
UltimateInAirFrontTiltHold_StartDowntime,
UltimateInAirFrontTiltHold,
UltimateInAirFrontTiltHold_EndDowntime,
UltimateInAirRearTiltTap_StartDowntime,
UltimateInAirRearTiltTap,
UltimateInAirRearTiltTap_EndDowntime,
UltimateInAirRearTiltHold_StartDowntime,
UltimateInAirRearTiltHold,
UltimateInAirRearTiltHold_EndDowntime
}
/// <summary>
/// Middle is 0 and so the default.
/// </summary>
public enum Position
{
Middle,
Bottom,
Bottom02
}
/// <summary>
/// None is 0, so by default no axes are chosen; the other names list the axes that can be picked
/// together.
/// </summary>
public enum RandomMoveCoordinates
{
None,
XY,
XZ,
YZ,
XYZ
}
public enum RenderBillBoardType
{
Normal,
Horizontal,
Vertical
}
/// <summary>
/// Member names match shader property names exactly, so ToString on a value gives the property
/// string; _MainTex is 0.
/// </summary>
public enum RFX1_TextureShaderProperties
{
_MainTex,
_DistortTex,
_Mask,
_Cutout,
_CutoutTex,
_Bump,
_BumpTex,
_EmissionTex
}
/// <summary>
/// Same names and values as RFX1_TextureShaderProperties but a separate type, so converting between
/// the two needs an explicit cast through int.
/// </summary>
public enum RFX4_TextureShaderProperties
{
_MainTex,
_DistortTex,
_Mask,
_Cutout,
_CutoutTex,
_Bump,
_BumpTex,
_EmissionTex
}
/// <summary>
/// Each ID names one state in a state machine; NullStateID is 0, so an unset StateID field means no
/// state.
/// </summary>
public enum StateID
{
/// <summary>
/// Being the default, NullStateID lets code tell an unassigned state apart from Start, which is 1.
/// </summary>
NullStateID,
Start,
End,
SpawnAtlas,
BasicMoveToLocation,
BasicJumpToLocation,
DefenseMove,
SimplePrimary,
ChargePrimary,
SpecialAttack,
HitEnemyOffLedge,
AITurnedOn,
SignUp
}
/// <summary>
/// Only NextState is a real transition; NullTransition, at 0, is what an unset field holds.
/// </summary>
public enum Transition
{
NullTransition,
NextState
}
/// <summary>
/// Implementers learn whether video playback finished successfully through the single bool.
/// </summary>
public interface VideoFinishedListener
{
void NotifyOnVideoFinished(bool success);
}
/// <summary>
/// One collision record: the shape involved, its type, the other object, the contact point, the
/// surface normal and the impact velocity as a 2D vector.
/// </summary>
public struct SuperCollision
{
public CollisionCircle collisionCircle;
public SuperCollisionType superCollisionType;
public GameObject gameObject;
public Vector2 point;
public Vector2 normal;
public Vector2 ImpactSpeed;
}
/// <summary>
/// PoolableInstantiated passes the LordeNorGameCharacter that was just created.
/// </summary>
public interface PoolableObjectRegister
{
void PoolableInstantiated(LordeNorGameCharacter character);
}
/// <summary>
/// Observers implement this to be told that settings changed; the call carries no data, so they
/// must read the new settings themselves.
/// </summary>
public interface SettingsChangedObserver
{
void OnSettingsUpdate();
}
/// <summary>
/// Same pattern for sign-in: the notification carries no user data.
/// </summary>
public interface SignInObserver
{
void OnNotifyUserSignIn();
}
/// <summary>
/// Notifies that an asset was updated, again without saying which one.
/// </summary>
public interface TaldetoCustomAssetUpdated
{
void OnNotifyUpdate();
}
