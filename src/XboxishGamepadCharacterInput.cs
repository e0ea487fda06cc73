/*
 * Maps a gamepad to character input each time ProcessGamepadInput runs: left stick for movement
 * and duck, left trigger for jump, right trigger for fire, right stick for aim, Y for next weapon
 * and A for entering vehicles. Fire is latched by the FireTrigger struct, which compares each
 * trigger reading with the previous one, and aim keeps its last direction while the right stick
 * rests.
 */
using System;
using UnityEngine;

public class XboxishGamepadCharacterInput : ControlTypes.XboxishGamepadProcessor, CharacterInput.Processor
{
    public float Movement { get; private set; }
    public Vector2? RelativeAim { get; private set; }
    public Vector2? AbsoluteAim { get { return null; } }
    public bool Jump { get; private set; }
    public bool Duck { get; private set; }
    public bool Fire { get; private set; }
    public bool WeaponChangingEnabled { set { } }
    public bool NextWeapon { get; private set; }
    public bool PreviousWeapon { get { return false; } }
    public string SelectedWeapon { get { return null; } }

    const float triggerThreshold = 0.00390625f;
    FireTrigger fireTrigger;
    Action<bool> setFire;
    Action<Vector2?> setRelativeAim;

    public ControlSlot EnterableVehicle { private get; set; }
    public bool EnterVehicle { get; private set; }
    ControlPrompt enterVehicleControlPrompt;
    bool engaged;

    void Awake()
    {
        // Aim starts pointing right so the character has a direction before the stick moves.
        RelativeAim = Vector2.right;
        setFire = delegate(bool x) { Fire = x; };
        setRelativeAim = delegate(Vector2? x) { RelativeAim = x; };

        enterVehicleControlPrompt = KeyboardAndMouseCharacterInput.GetEnterVehicleControlPrompt();
    }

    public override void ProcessGamepadInput()
    {
        Vector2 leftStick = gamepad.LeftStick;
        Movement = (Mathf.Abs(leftStick.x) < XboxishGamepad.StickDeadzone) ? 0 : leftStick.x;
        // Positive stick y ducks here and is negated for aim, so positive y is treated as down.
        Duck = leftStick.y >= 0.4f;

        Jump = gamepad.LT >= triggerThreshold;

        // fireTrigger is a mutable struct field, so Set updates its stored reading in place.
        fireTrigger.Set(setFire, gamepad);

        SetRelativeAim(setRelativeAim, gamepad);

        NextWeapon = gamepad.YPressedThisFrame;
        EnterVehicle = EnterOrExitVehiclePressedThisFrame(gamepad);
        if (engaged && EnterableVehicle != null)
        {
            enterVehicleControlPrompt.SetUsed(typeof(ControlTypes.XboxishGamepadProcessor));
        }
    }

    public struct FireTrigger
    {
        public void Set(Action<bool> SetFire, XboxishGamepad gamepad)
        {
            const float noticeableTriggerDelta = 0.01f;

            float newTriggerValue = gamepad.RT;

            // Press: trigger rose by 0.01 or left zero; release: it fell by 0.01 or hit zero. E.g.
            // 0 to 0.5 starts firing, holding 0.5 changes nothing, easing to 0.4 keeps firing,
            // dropping to 0.15 stops.
            bool fireButtonDown = newTriggerValue - oldFireTrigger >= noticeableTriggerDelta || (oldFireTrigger == 0 && newTriggerValue > 0);
            bool fireButtonUp = oldFireTrigger - newTriggerValue >= noticeableTriggerDelta || (newTriggerValue == 0 && oldFireTrigger > 0);

            if (fireButtonDown && newTriggerValue >= triggerThreshold)
            {
                SetFire.Invoke(true);
            }

            const float releaseThreshold = 0.2f;

            if (fireButtonUp && newTriggerValue <= releaseThreshold)
            {
                SetFire.Invoke(false);
            }

            oldFireTrigger = newTriggerValue;
        }

        float oldFireTrigger;
    }

    public static bool EnterOrExitVehiclePressedThisFrame(XboxishGamepad gamepad)
    {
        return gamepad.APressedThisFrame;
    }

    public static void SetRelativeAim(Action<Vector2?> SetRelativeAim, XboxishGamepad gamepad)
    {
        Vector2 rightStick = gamepad.RightStick;
        // If both axes are inside the deadzone nothing is written, keeping the previous aim.
        if (Mathf.Abs(rightStick.x) > XboxishGamepad.StickDeadzone || Mathf.Abs(rightStick.y) > XboxishGamepad.StickDeadzone)
            SetRelativeAim.Invoke(new Vector2(rightStick.x, -rightStick.y));
    }

    public override void SetEngaged(bool engaged)
    {
        this.engaged = engaged;
    }
}
