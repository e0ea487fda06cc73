/*
 * Reads a movement slider, an aim slider and two buttons from a shared touch-control tree and
 * converts them into the character's movement, jump, duck, aim, fire, weapon-step and
 * enter-vehicle input. Start caches the shared parts and hooks button Pressed events that set
 * flags, which ProcessInput consumes once per call. The nested SharedControls class lazily finds
 * and caches every part of that tree so other touch processors reuse the same objects, and
 * ToggleGameObjectPair swaps an active and an inactive highlight. SetEngaged first hides every
 * shared part, then shows only the movement and aim controls this processor uses.
 */
using System;
using UnityEngine;

/// <summary>
/// TouchCharacterInput reads the shared touch controls.
/// If the movement slider is touched on the left, the player moves left; if it is touched on the right, the player moves right.
/// </summary>
public class TouchCharacterInput : RoleInputProcessor, CharacterInput.Processor, ControlTypes.TouchProcessor
{
    /// <summary>
    /// Slider y at or above 0.5 jumps, at or below -0.5 ducks; between both is neither, so the two
    /// never hold together.
    /// </summary>
    const float jumpAndDuckThreshold = 0.5f;

    /// <summary>
    /// outputRange.x in [-deadzone, deadzone] will be mapped to Movement = 0.
    /// </summary>
    public const float movementDeadZone = 0.5f;


    /// <summary>
    /// When controlling a vehicle that allows the player to control the direction of weapons,
    /// the touch controls will need to specify weapon direction.
    /// This is the threshold for the explicitly given touch direction to actually fire the weapon.
    /// </summary>
    const float fireRadiusThreshold = 0.8f;
    /// <summary>
    /// Squared so SetAimAndFire can compare sqrMagnitude without a square root; 0.8 squared is
    /// 0.64.
    /// </summary>
    const float sqrFireRadiusThreshold = fireRadiusThreshold * fireRadiusThreshold;

    public float Movement { get; private set; }
    public Vector2? RelativeAim { get; private set; }
    public Vector2? AbsoluteAim { get { return null; } }
    public bool Jump { get; private set; }
    public bool Duck { get; private set; }
    public bool Fire { get; private set; }
    public bool WeaponChangingEnabled { private get; set; }
    public bool NextWeapon { get; private set; }
    public bool PreviousWeapon { get { return false; } }
    public string SelectedWeapon { get { return null; } }

    public ControlSlot EnterableVehicle { private get; set; }
    public bool EnterVehicle { get; private set; }

    Slider touchMovement;
    Slider touchAim;
    Button nextWeaponButton;
    bool nextWeaponButtonPressed;
    Button enterVehicleButton;
    bool enterVehicleButtonPressed;

    /// <summary>
    /// Vehicle whose name the enter button currently shows, so the label is rebuilt only when the
    /// enterable vehicle changes.
    /// </summary>
    ControlSlot enterVehicleTextSetFor;


    /// <summary>
    /// Delegates handed to the static SetAimAndFire so it can write this instance's private
    /// setters.
    /// </summary>
    Action<bool> setFire;
    Action<Vector2?> setRelativeAim;

    ToggleGameObjectPair fireHighlight;
    ToggleGameObjectPair jumpHighlight;
    ToggleGameObjectPair duckHighlight;

    // Standard Unity lifecycle

    void Start()
    {
        setFire = delegate(bool x) { Fire = x; };
        setRelativeAim = delegate(Vector2? x) { RelativeAim = x; };

        touchMovement = SharedControls.MovementSlider;

        jumpHighlight = SharedControls.JumpHighlight;
        duckHighlight = SharedControls.DuckHighlight;

        touchAim = SharedControls.AimSlider;
        fireHighlight = SharedControls.FireHighlight;

        nextWeaponButton = SharedControls.NextWeaponButton;
        // Presses are only latched here; ProcessInput copies and clears the flag, so one press
        // gives one call of NextWeapon.
        nextWeaponButton.Pressed += delegate { nextWeaponButtonPressed = true; };

        enterVehicleButton = SharedControls.EnterVehicleButton;
        enterVehicleButton.Pressed += delegate { enterVehicleButtonPressed = true; };
    }

    // Standard ControlProcessor interface methods

    public override ProcessorStatus ProcessInput()
    {
        // Slider output is a 2D offset: x drives movement, y selects jump or duck.
        Vector2 output = touchMovement.Output;
        // Values inside the deadzone become 0 but larger ones pass unscaled: x 0.3 gives 0, x 0.7
        // gives 0.7.
        Movement = Mathf.Abs(output.x) > movementDeadZone ? output.x : 0;
        Jump = output.y >= jumpAndDuckThreshold;
        Duck = output.y <= -jumpAndDuckThreshold;

        SetAimAndFire(touchAim, setRelativeAim, setFire, fireHighlight);

        NextWeapon = nextWeaponButtonPressed;
        nextWeaponButtonPressed = false;

        EnterVehicle = enterVehicleButtonPressed;
        enterVehicleButtonPressed = false;

        jumpHighlight.SetActive(Jump);
        duckHighlight.SetActive(Duck);

        // The next-weapon button is visible only while CharacterInput passes weapon changing as
        // enabled.
        nextWeaponButton.gameObject.SetActive(WeaponChangingEnabled);

        ControlSlot enterableVehicle = EnterableVehicle;
        bool canEnterVehicle = enterableVehicle != null;

        // The enter button shows only while a vehicle slot is enterable.
        enterVehicleButton.gameObject.SetActive(canEnterVehicle);
        if (canEnterVehicle && enterableVehicle != enterVehicleTextSetFor)
        {
            // The label reads Control followed by the vehicle slot's object name.
            enterVehicleButton.Text = "Control " + enterableVehicle.name;
            enterVehicleTextSetFor = enterableVehicle;
        }

        return TouchProcessorStatus();
    }

    public override void SetEngaged(bool engaged)
    {
        // The whole shared tree follows engagement; when engaging, everything is hidden first so
        // parts left on by another touch processor, such as the car controls, disappear.
        SharedControls.Controls.gameObject.SetActive(engaged);

        if (engaged)
        {
            SharedControls.DisableAllParts();

            SharedControls.MovementControl.SetActive(true);
            // EnableBoth(true) shows each highlight's parent and resets it to its inactive look.
            jumpHighlight.EnableBoth(true);
            duckHighlight.EnableBoth(true);

            SharedControls.AimControl.SetActive(true);
            // Aim control and its fire highlight are shown; the buttons stay hidden until
            // ProcessInput decides on them each call.
            fireHighlight.EnableBoth(true);
        }
    }

    // Implementation details

    public static ProcessorStatus TouchProcessorStatus()
    {
        // Any touch anywhere on screen counts as ACTIVE, not only touches on these controls.
        return Input.touchCount > 0 ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
    }

    /// <summary>
    /// Aim slider output is used as the relative aim direction; fire needs the output length to
    /// reach 0.8, e.g. (0.6, 0.6) has squared length 0.72 and fires, (0.5, 0.5) has 0.5 and does
    /// not. The highlight mirrors the fire decision.
    /// </summary>
    public static void SetAimAndFire(Slider aimSlider, Action<Vector2?> setRelativeAim, Action<bool> setFire, ToggleGameObjectPair fireHighlight)
    {
        Vector2 output = aimSlider.Output;
        // Leaving the aim unchanged on a zero reading keeps the last direction after the finger
        // lifts, while fire still drops to false.
        if (output.x == 0 && output.y == 0) // The slider reports zero when nobody is touching it.
        {
            // continue
        }
        else
        {
            setRelativeAim(output);
        }

        bool fire = output.sqrMagnitude >= sqrFireRadiusThreshold;
        setFire(fire);
        fireHighlight.SetActive(fire);
    }

    /// <summary>
    /// Keeps two sibling objects in opposite states: Active shown when on, Inactive shown when off.
    /// </summary>
    public class ToggleGameObjectPair
    {
        GameObject inactive;
        GameObject active;

        /// <summary>
        /// Looks up children named Inactive and Active under the given transform.
        /// </summary>
        public ToggleGameObjectPair(Transform parent) : this(parent.Find("Inactive").gameObject, parent.Find("Active").gameObject)
        {
        }

        ToggleGameObjectPair(GameObject inactive, GameObject active)
        {
            this.inactive = inactive;
            this.active = active;
        }

        public void SetActive(bool active)
        {
            // Each SetActive call is skipped when the state already matches, so calling this every
            // frame changes nothing when the state holds.
            if (this.active.activeSelf != active)
            {
                this.active.SetActive(active);
            }

            if (inactive.activeSelf == active)
            {
                inactive.SetActive(!active);
            }
        }

        public void EnableBoth(bool enabled)
        {
            // Toggles the parent of the Inactive object, which the public constructor makes the
            // transform passed in, hiding or showing both together.
            inactive.transform.parent.gameObject.SetActive(enabled);

            if (enabled)
                SetActive(false);
        }
    }

    /// <summary>
    /// Static lazy lookups into the tree under Input/Shared Touch Controls; each getter finds its
    /// object on first use and caches it in a static field, so all touch processors share the same
    /// instances.
    /// </summary>
    public static class SharedControls
    {
        static Transform controls;
        public static Transform Controls
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed object as null, so a
                // cached Transform that was destroyed is looked up again.
                if (controls == null)
                {
                    controls = Utility.PermanentSystem.Find("Input/Shared Touch Controls");
                }
                return controls;
            }
        }

        static GameObject movementControl;
        public static GameObject MovementControl
        {
            get
            {
                if (movementControl == null)
                    movementControl = Controls.Find("Movement").gameObject;

                return movementControl;
            }
        }

        static Slider movementSlider;
        public static Slider MovementSlider
        {
            get
            {
                if (movementSlider == null)
                    movementSlider = Utility.GetComponentInChildren<Slider>(MovementControl.transform, true);

                return movementSlider;
            }
        }

        static ToggleGameObjectPair jumpHighlight;
        public static ToggleGameObjectPair JumpHighlight
        {
            get
            {
                // The Jump and Duck highlights live under the movement control's Boundary child.
                if (jumpHighlight == null)
                    jumpHighlight = new ToggleGameObjectPair(MovementControl.transform.Find("Boundary/Jump Highlight"));

                return jumpHighlight;
            }
        }

        static ToggleGameObjectPair duckHighlight;
        public static ToggleGameObjectPair DuckHighlight
        {
            get
            {
                if (duckHighlight == null)
                    duckHighlight = new ToggleGameObjectPair(MovementControl.transform.Find("Boundary/Duck Highlight"));

                return duckHighlight;
            }
        }

        static GameObject aimControl;
        public static GameObject AimControl
        {
            get
            {
                if (aimControl == null)
                    aimControl = Controls.Find("Aim").gameObject;

                return aimControl;
            }
        }

        static Slider aimSlider;
        public static Slider AimSlider
        {
            get
            {
                if (aimSlider == null)
                    aimSlider = Utility.GetComponentInChildren<Slider>(AimControl.transform, true);

                return aimSlider;
            }
        }

        static ToggleGameObjectPair fireHighlight;
        public static ToggleGameObjectPair FireHighlight
        {
            get
            {
                if (fireHighlight == null)
                    fireHighlight = new ToggleGameObjectPair(AimControl.transform.Find("Boundary/Fire Highlight"));

                return fireHighlight;
            }
        }

        static Button enterVehicleButton;
        public static Button EnterVehicleButton
        {
            get
            {
                if (enterVehicleButton == null)
                    enterVehicleButton = Utility.FindIncludingInChildren(Controls, "Enter Vehicle").GetComponent<Button>();

                return enterVehicleButton;
            }
        }

        static Button exitVehicleButton;
        public static Button ExitVehicleButton
        {
            get
            {
                if (exitVehicleButton == null)
                    exitVehicleButton = Utility.FindIncludingInChildren(Controls, "Exit Vehicle").GetComponent<Button>();

                return exitVehicleButton;
            }
        }

        static Button nextWeaponButton;
        public static Button NextWeaponButton
        {
            get
            {
                if (nextWeaponButton == null)
                    nextWeaponButton = Utility.FindIncludingInChildren(Controls, "Next Weapon").GetComponent<Button>();

                return nextWeaponButton;
            }
        }

        static GameObject forwardsBackwardsControl;
        public static GameObject ForwardsBackwardsControl
        {
            get
            {
                if (forwardsBackwardsControl == null)
                    forwardsBackwardsControl = Controls.Find("Forwards Backwards").gameObject;

                return forwardsBackwardsControl;
            }
        }

        static Slider forwardsBackwardsSlider;
        public static Slider ForwardsBackwardsSlider
        {
            get
            {
                if (forwardsBackwardsSlider == null)
                    forwardsBackwardsSlider = Utility.GetComponentInChildren<Slider>(ForwardsBackwardsControl.transform, true);

                return forwardsBackwardsSlider;
            }
        }

        static GameObject leftRightControl;
        public static GameObject LeftRightControl
        {
            get
            {
                if (leftRightControl == null)
                    leftRightControl = Controls.Find("Left Right").gameObject;

                return leftRightControl;
            }
        }

        static Slider leftRightSlider;
        public static Slider LeftRightSlider
        {
            get
            {
                if (leftRightSlider == null)
                    leftRightSlider = Utility.GetComponentInChildren<Slider>(LeftRightControl.transform, true);

                return leftRightSlider;
            }
        }

        static GameObject leftRightButtons;
        public static GameObject LeftRightButtons
        {
            get
            {
                if (leftRightButtons == null)
                    leftRightButtons = Controls.Find("Left Right Buttons").gameObject;

                return leftRightButtons;
            }
        }

        static Button leftButton;
        public static Button LeftButton
        {
            get
            {
                // Left and Right are found by name under the buttons group, then the Button is
                // taken from that object or its children.
                if (leftButton == null)
                    leftButton = Utility.GetComponentInChildren<Button>(Utility.FindIncludingInChildren(LeftRightButtons.transform, "Left"), true);

                return leftButton;
            }
        }

        static Button rightButton;
        public static Button RightButton
        {
            get
            {
                if (rightButton == null)
                    rightButton = Utility.GetComponentInChildren<Button>(Utility.FindIncludingInChildren(LeftRightButtons.transform, "Right"), true);

                return rightButton;
            }
        }

        /// <summary>
        /// Hides every shared part, including ones only the car processor uses, so an engaging
        /// processor can turn on just its own parts afterwards; each getter here also forces the
        /// lazy lookup.
        /// </summary>
        public static void DisableAllParts()
        {
            MovementControl.SetActive(false);
            JumpHighlight.EnableBoth(false);
            DuckHighlight.EnableBoth(false);

            AimControl.SetActive(false);
            FireHighlight.EnableBoth(false);

            EnterVehicleButton.gameObject.SetActive(false);
            ExitVehicleButton.gameObject.SetActive(false);
            NextWeaponButton.gameObject.SetActive(false);

            ForwardsBackwardsControl.SetActive(false);
            LeftRightControl.SetActive(false);
            LeftRightButtons.SetActive(false);
        }
    }
}
