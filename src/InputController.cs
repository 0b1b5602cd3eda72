/*
 * Turns on-screen joystick and button input into calls on a LordeNorPlayerMachine.
 * RegisterPlayerController stores the machine, and OnEnableControl subscribes down and up handlers
 * on four buttons. Each down handler records a press time. SampleInputUpdate, which is called from
 * outside, maps the joystick direction to DPad calls and promotes a press held longer than
 * minForChargeTime to charging. Each up handler then reports either a tap or a release from
 * charge, and clears the machine's charging buffer. UnRegisterPlayerController clears the
 * machine's buffers, unsubscribes the handlers and resets all press state.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputController : MonoBehaviour
{
    public UltimateJoystick leftJoystick;
    public UltimateButton jumpButton ;
    public UltimateButton primaryButton ;
    public UltimateButton defenseButton ;
    public UltimateButton altButton ;
    public UltimateButton ultimateButton;

    public UltimateButtonChargeController PrimaryChargeController;
    public UltimateButtonChargeController AltChargeController;
    public UltimateButtonChargeController JumpChargeController;
    public UltimateButtonChargeController DefenseChargeController;

    public bool AllowKeyBoardInput = true;

    /// <summary>
    /// Each button has a pair of flags. Pressed is true between down and up. Charging turns true
    /// once SampleInputUpdate sees the press outlast minForChargeTime, and it decides whether the
    /// release counts as a tap.
    /// </summary>
    bool isJumpPressed, isJumpCharging;
    bool isPrimaryPressed, isPrimaryCharging;
    bool isDefensePressed, isDefenseCharing;
    bool isAltPressed, isAltCharing;
    bool isUltimatePressed, isUltimateCharging;

    /// <summary>
    /// Seconds a button must stay down before it counts as charging. It is compared against
    /// Time.time using the stored press start.
    /// </summary>
    public float minForChargeTime = 0.15f;
    float JumpPressedStart;
    float PrimaryPressedStart;
    float DefensePressedStart;
    float AltPressedStart;
    float UltimatePressedStart;

    /// <summary>
    /// Dead zone for the joystick: an axis must strictly pass ±0.3 to register a direction.
    /// </summary>
    float minUpTreshold=0.3f;
    float minDownThreshold=-0.3f;
    float minLeftThreshold=-.3f;
    float minRightThreshold =.3f;



    public UnityEngine.UI.Image PrimaryChargeIcon;
    public UnityEngine.UI.Image AltChargeIcon;
    public UnityEngine.UI.Image DefenseChargeIcon;
    public UnityEngine.UI.Image UltimateChargeIcon;
    public UnityEngine.UI.Image JumpChargeIcon;

    bool IsControlEnabled;
    LordeNorPlayerMachine playermachine;
    // Use this for initialization
    void Start()
    {
        // Looks the controls up by name, replacing any references assigned in the Inspector.
        // OnEnableControl and SampleInputUpdate rely on these lookups having found the named
        // objects.
        leftJoystick = UltimateJoystick.GetJoystick("LeftDPad");
        jumpButton = UltimateButton.GetUltimateButton("JumpButton");
        primaryButton = UltimateButton.GetUltimateButton("PrimaryButton");
        defenseButton = UltimateButton.GetUltimateButton("DefenseButton");
        altButton = UltimateButton.GetUltimateButton("AltButton");

        // GetComponent yields null for any button object without an
        // UltimateButtonChargeController.
        PrimaryChargeController = primaryButton.gameObject.GetComponent<UltimateButtonChargeController>();
        AltChargeController = altButton.gameObject.GetComponent<UltimateButtonChargeController>();
        JumpChargeController = jumpButton.gameObject.GetComponent<UltimateButtonChargeController>();
        DefenseChargeController = defenseButton.gameObject.GetComponent<UltimateButtonChargeController>();
    }

    void Primary_OnButtonDown()
    {
        // Charging is cleared on every new press, so an earlier hold cannot make this press count
        // as a charge release.
        isPrimaryCharging = false;
        isPrimaryPressed = true;
        PrimaryPressedStart = Time.time;
    }

    void Primary_OnButtonUp()
    {
        isPrimaryPressed = false;
        // A press released before SampleInputUpdate promoted it is a tap. Otherwise the machine is
        // told the charge was released.
        if (!isPrimaryCharging)
        {
            playermachine.PrimaryTapped();
        }
        else
        {
            //Released from charge
            playermachine.IsPrimaryRelease = true;
        }
        // Runs on both paths, so the charging buffer is emptied after every release.
        playermachine.ClearInputChargingBuffer();
        isPrimaryCharging = false;

    }

    public void Defense_OnButtonDown()
    {
        isDefenseCharing = false;
        isDefensePressed = true;
        DefensePressedStart = Time.time;
    }

    public void Defense_OnButtonUp()
    {
        isDefensePressed = false;
        if (!isDefenseCharing)
        {
            playermachine.DefenseTapped();
        }
        else
        {
            //Released from charge
            playermachine.IsDefenseRelease = true;
        }
        playermachine.ClearInputChargingBuffer();
        isDefenseCharing = false;

    }

    public void Jump_OnButtonDown()
    {
        isJumpCharging = false;
        isJumpPressed = true;
        JumpPressedStart = Time.time;
    }

    public void Jump_OnButtonUp()
    {

        isJumpPressed = false;
        if (!isJumpCharging)
        {
            playermachine.JumpTapped();            
        }
        else
        {
            playermachine.IsJumpRelease = true;
        }
        playermachine.ClearInputChargingBuffer();
        isJumpCharging = false;
    }

    public void Alt_OnButtonDown()
    {

        isAltCharing = false;
        isAltPressed = true;
        AltPressedStart = Time.time;
    }
    void Alt_OnButtonUp()
    {
        isAltPressed = false;
        if (!isAltCharing)
        {
            playermachine.AltTapped();
        }
        else
        {
            //Released from charge
            playermachine.IsAltRelease = true;
        }
        playermachine.ClearInputChargingBuffer();
        isAltCharing = false;
    }



    public void SampleInputUpdate()
    {
        if (IsControlEnabled)
        {
            // The axes are checked independently. A diagonal such as (0.5, -0.4) fires both
            // DPadRight and DPadDown in one call, while (0.3, 0) fires nothing because the
            // comparisons are strict.
            Vector2 pos = leftJoystick.GetPosition();
            if (pos.x > minRightThreshold)
            {
                playermachine.DPadRight();
            }

            if (pos.x < minLeftThreshold)
            {
                playermachine.DPadLeft();
            }


            if (pos.y > minUpTreshold)
            {
                playermachine.DPadUp();
            }

            if (pos.y < minDownThreshold)
            {
                playermachine.DPadDown();
            }

           

            //Step 2 Buttons

            if (isPrimaryPressed)
            {
                // For example, a press at Time.time 10.00 with minForChargeTime 0.15 passes this
                // test only after 10.15. From then on, PrimaryChargeHeld and IsPrimaryHold are
                // repeated on every sample until release.
                if (PrimaryPressedStart + minForChargeTime < Time.time)
                {
                    isPrimaryCharging = true;
                    playermachine.PrimaryChargeHeld();
                    playermachine.IsPrimaryHold = true;
                }
            }
            else if (isAltPressed)
            {
                // The buttons form an else-if chain, so only one button charges per sample, in the
                // order primary, alt, defense, jump. Holding primary and alt together charges only
                // primary, and alt then reports a tap on release.
                if (AltPressedStart + minForChargeTime < Time.time)
                {
                    isAltCharing = true;
                    playermachine.AltChargeHeld();
                    playermachine.IsAltHold = true;
                }

            }
            else if (isDefensePressed)
            {
                if (DefensePressedStart + minForChargeTime < Time.time)
                {
                    isDefenseCharing = true;
                    playermachine.DefenseChargeHeld();
                    playermachine.IsDefenseHold = true;
                }
            }
            else if (isJumpPressed)
            {
                if (JumpPressedStart + minForChargeTime < Time.time)
                {
                    isJumpCharging = true;
                    playermachine.JumpChargeHeld();
                    playermachine.IsJumpHold = true;
                }
            }

         
        }
    }



    /// <summary>
    /// The listeners are added once; enabling again before disabling changes nothing.
    /// </summary>
    public void OnEnableControl()
    {
        if (IsControlEnabled) return;
        IsControlEnabled = true;
        // The joystick is reset on both enable and disable.
        leftJoystick.ResetJoystick();

        //Step 1 Buttons

        primaryButton.onButtonDown.AddListener(Primary_OnButtonDown);
        primaryButton.onButtonUp.AddListener(Primary_OnButtonUp);

        altButton.onButtonDown.AddListener(Alt_OnButtonDown);
        altButton.onButtonUp.AddListener(Alt_OnButtonUp);

        defenseButton.onButtonDown.AddListener(Defense_OnButtonDown);
        defenseButton.onButtonUp.AddListener(Defense_OnButtonUp);

        jumpButton.onButtonDown.AddListener(Jump_OnButtonDown);
        jumpButton.onButtonUp.AddListener(Jump_OnButtonUp);
    }

    public void OnDisableControl()
    {
        // Unlike OnEnableControl, this has no guard. Calling it again just repeats the resets, and
        // removing a listener that is not present changes nothing.
        leftJoystick.ResetJoystick();

        //Step 2 boolean resets

        IsControlEnabled = false;
        // Clearing the flags keeps an interrupted hold from resuming after the next
        // OnEnableControl. Its button-up is no longer delivered once the listeners are removed.
        isAltCharing = false;
        isAltPressed = false;

        isPrimaryPressed = false;
        isPrimaryCharging = false;

        isDefenseCharing = false;
        isDefensePressed = false;

        isJumpPressed = false;
        isJumpCharging = false;

        //Step 3 Buttons

        primaryButton.onButtonDown.RemoveListener(Primary_OnButtonDown);
        primaryButton.onButtonUp.RemoveListener(Primary_OnButtonUp);

        altButton.onButtonDown.RemoveListener(Alt_OnButtonDown);
        altButton.onButtonUp.RemoveListener(Alt_OnButtonUp);

        defenseButton.onButtonDown.RemoveListener(Defense_OnButtonDown);
        defenseButton.onButtonUp.RemoveListener(Defense_OnButtonUp);

        jumpButton.onButtonDown.RemoveListener(Jump_OnButtonDown);
        jumpButton.onButtonUp.RemoveListener(Jump_OnButtonUp);
    }

    void OnOn(Vector2 pos)
    {

    }

    void OnSwipeStart(SwipeInfo sw)
    {

    }

    void OnSwipeEnd(SwipeInfo sw)
    {

    }

    void OnMultiTap(Tap tap)
    {

    }

    void OnLongTap(Tap tap)
    {

    }

    void OnCharging(ChargedInfo cInfo)
    {

    }

    void OnChargeEnd(ChargedInfo cInfo)
    {

    }

    void OnDraggingStart(DragInfo dragInfo)
    {

    }

    void OnDragging(DragInfo dragInfo)
    {

    }

    void OnDraggingEnd(DragInfo dragInfo)
    {

    }


    public void RegisterPlayerController(LordeNorPlayerMachine playercontroller)
    {
        // Sets the machine's back-reference before enabling, so the machine and this controller
        // point at each other. Calling again with another machine replaces playermachine, while
        // OnEnableControl's guard leaves the listeners as they are.
        playercontroller.playerinputcontroller = this;
        playermachine = playercontroller;
        OnEnableControl();
    }

    public void RegisterPlayerController(GameObject playerObj)
    {
        LordeNorPlayerMachine tmpPlayerMachine = playerObj.GetComponent<LordeNorPlayerMachine>();
        // When the object has no LordeNorPlayerMachine, only a log line is written and any current
        // registration is kept.
        if (tmpPlayerMachine != null)
        {
            RegisterPlayerController(tmpPlayerMachine);
        }
        else
        {
            Debug.Log("RegisterPlayerController()::Oops! Player machine not found.");
        }
    }

    public void UnRegisterPlayerController()
    {
        // The buffers are cleared before the reference is dropped. This requires a registered
        // machine, because playermachine is dereferenced first.
        playermachine.ClearInputChargingBuffer();
        playermachine.ClearInputBuffer();
        playermachine = null;
        OnDisableControl();
    }

}
