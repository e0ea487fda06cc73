/*
 * Turns keyboard and mouse state into a character's per-frame input each time ProcessInput runs,
 * and reports whether anything was used this frame. Mouse-wheel turns become next/previous weapon
 * steps, throttled by a timer field. When SetEngaged has marked it engaged and a vehicle is
 * enterable, it flags the shared enter-vehicle prompt as used by the keyboard-and-mouse control
 * type.
 */
using UnityEngine;

/// <summary>
/// <c>KeyboardAndMouseProcessor</c> provides control using a keyboard and mouse to the character controlsd by a local player.
/// </summary>
public class KeyboardAndMouseCharacterInput : RoleInputProcessor, CharacterInput.Processor, ControlTypes.KeyboardAndMouseProcessor
{
    /// <summary>
    /// Minimum seconds between wheel-driven weapon steps; the timer starts at this value so the
    /// first scroll counts at once.
    /// </summary>
    const float MINIMUM_SCROLL_CHANGE_INTERVAL = 0.1f;

    bool engaged;
    float timeSinceLastScrollChange = MINIMUM_SCROLL_CHANGE_INTERVAL;

    ControlPrompt enterVehicleControlPrompt;

    public float Movement { get; private set; }
    public Vector2? RelativeAim { get { return null; } }
    public Vector2? AbsoluteAim { get; private set; }
    public bool Jump { get; private set; }
    public bool Duck { get; private set; }
    public bool Fire { get; private set; }
    public bool WeaponChangingEnabled { set { } }
    public bool NextWeapon { get; private set; }
    public bool PreviousWeapon { get; private set; }
    public string SelectedWeapon { get { return null; } }

    public ControlSlot EnterableVehicle { private get; set; }
    public bool EnterVehicle { get; private set; }

    void Awake()
    {
        enterVehicleControlPrompt = GetEnterVehicleControlPrompt();
    }

    public override ProcessorStatus ProcessInput()
    {
        if (!Keyboard.AreKeyboardAndMouseAvailable())
            return ProcessorStatus.UNAVAILABLE;

        // Holding the walk modifier scales movement to a fifth, e.g. full right 1 becomes 0.2.
        Movement = Keyboard.Horizontal * (Keyboard.WalkModifier ? 0.2f : 1);
        Jump = Keyboard.Jump;
        Duck = Keyboard.Vertical < 0;

        Fire = Mouse.Fire;
        AbsoluteAim = Mouse.AbsoluteAim;

        bool scrollUp = false;
        bool scrollDown = false;
        timeSinceLastScrollChange += Time.deltaTime;
        // Scroll of 0.04 or less is ignored and does not restart the timer; an accepted scroll
        // resets it, so a wheel spin within 0.1 s yields one step.
        if (timeSinceLastScrollChange >= MINIMUM_SCROLL_CHANGE_INTERVAL)
        {
            float mouseScrollDelta = Input.mouseScrollDelta.y;
            if (Mathf.Abs(mouseScrollDelta) > 0.04f)
            {
                timeSinceLastScrollChange = 0;
                if (mouseScrollDelta > 0)
                    scrollUp = true;
                else
                    scrollDown = true;
            }
        }

        NextWeapon = Keyboard.NextWeaponPressedThisFrame || scrollUp;
        PreviousWeapon = scrollDown;
        EnterVehicle = Keyboard.EnterVehiclePressedThisFrame;

        if (engaged && EnterableVehicle != null) 
        {
            enterVehicleControlPrompt.SetUsed(typeof(ControlTypes.KeyboardAndMouseProcessor));
        }

        // Movement above 0.05 or any button or mouse motion makes it ACTIVE; Fire only counts when
        // no touches are on screen.
        return (Mathf.Abs(Movement) > 0.05f || Jump || Duck || (Fire && Input.touchCount == 0) || NextWeapon || PreviousWeapon || EnterVehicle || MouseCursorManager.MouseMovedLastFrame) ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
    }

    public override void SetEngaged(bool engaged)
    {
        this.engaged = engaged;
    }

    public static ControlPrompt GetEnterVehicleControlPrompt()
    {
		Transform offset = Utility.PermanentSystem.Find("Input/Non-Touch Control Prompts/Offset");
		return offset.Find("Enter Vehicle").GetComponent<ControlPrompt>();
    }
}
