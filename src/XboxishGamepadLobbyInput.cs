/*
 * Turns gamepad input into lobby navigation. Stick and d-pad movement become one-shot moves in
 * four directions, A and B or Back become select and back, and held buttons are reported for join
 * detection. It also passes through the gamepad's label and player.
 */
using UnityEngine;
using ControlTypes;

public class XboxishGamepadLobbyInput : XboxishGamepadProcessor, LobbyInput.Processor
{
    public bool MoveUp { get; private set; }
    public bool MoveDown { get; private set; }
    public bool MoveLeft { get; private set; }
    public bool MoveRight { get; private set; }
    public bool Select { get; private set; }
    public bool Back { get; private set; }
    public bool AnythingPressed { get; private set; }

    private bool lastUp;
    private bool lastDown;
    private bool lastLeft;
    private bool lastRight;

    public override void ProcessGamepadInput()
    {
        Vector2 leftStick = gamepad.LeftStick;
        float x = leftStick.x, y = leftStick.y;

        // Small stick values are zeroed per axis before comparing the two axes.
        if (Mathf.Abs(x) < XboxishGamepad.StickDeadzone)
            x = 0;
        if (Mathf.Abs(y) < XboxishGamepad.StickDeadzone)
            y = 0;

        // Only the stronger axis is kept. For example, (0.5, -0.6) keeps y and moves up; on a tie,
        // x is dropped.
        if (Mathf.Abs(x) > Mathf.Abs(y))
            y = 0;
        else
            x = 0;

        // Negative y means up, matching the d-pad axis convention. Stick and d-pad are merged
        // before the edge test, so holding either repeats nothing.
        bool up = y < 0 || gamepad.DPadUp;
        MoveUp = up && !lastUp;
        lastUp = up;

        bool down = y > 0 || gamepad.DPadDown;
        MoveDown = down && !lastDown;
        lastDown = down;

        bool left = x < 0 || gamepad.DPadLeft;
        MoveLeft = left && !lastLeft;
        lastLeft = left;

        bool right = x > 0 || gamepad.DPadRight;
        MoveRight = right && !lastRight;
        lastRight = right;

        // These come from the gamepad's shared edge flags, so they are true only on the press
        // frame.
        Back = gamepad.BPressedThisFrame || gamepad.BackPressedThisFrame;
        Select = gamepad.APressedThisFrame;

        // Held state, not edges. D-pad, sticks and triggers are not included.
        AnythingPressed = gamepad.A || gamepad.B || gamepad.X || gamepad.Y || gamepad.LB || gamepad.RB || gamepad.Start || gamepad.Back || gamepad.LeftStickClick || gamepad.RightStickClick;
    }

    public string Label { get { return gamepad.Name; } }
    public PlayerID? PlayerID { get { return gamepad.PlayerID; } }
}
