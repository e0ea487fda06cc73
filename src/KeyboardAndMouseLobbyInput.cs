/*
 * Reads the keyboard into lobby input: the move, select and back flags are true only in the frame
 * their key goes down, while AnythingPressed stays true for as long as any of those six keys is
 * held. The processor reports UNAVAILABLE on phones and tablets, ACTIVE while a key is held or the
 * mouse moved last frame, and IDLE otherwise.
 */
using UnityEngine;
using ControlTypes;

/// <summary>
/// W, S, A and D move, Return selects, Escape goes back.
/// </summary>
public class KeyboardAndMouseLobbyInput : RoleInputProcessor, LobbyInput.Processor, KeyboardAndMouseProcessor
{
    public bool MoveUp { get; private set; }
    public bool MoveDown { get; private set; }
    public bool MoveLeft { get; private set; }
    public bool MoveRight { get; private set; }
    public bool Select { get; private set; }
    public bool Back { get; private set; }
    public bool AnythingPressed { get; private set; }

    public string Label { get { return "Keyboard and Mouse"; } }
    public PlayerID? PlayerID { get { return null; } }

    public override ProcessorStatus ProcessInput()
    {
        if (!Keyboard.AreKeyboardAndMouseAvailable())
            return ProcessorStatus.UNAVAILABLE;

        MoveUp = Input.GetKeyDown(KeyCode.W);
        MoveDown = Input.GetKeyDown(KeyCode.S);
        MoveLeft = Input.GetKeyDown(KeyCode.A);
        MoveRight = Input.GetKeyDown(KeyCode.D);
        Select = Input.GetKeyDown(KeyCode.Return);
        Back = Input.GetKeyDown(KeyCode.Escape);

        // Held keys, like the gamepad's held buttons.
        AnythingPressed = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Escape);

        // A mouse move alone makes this processor active even though every lobby flag stays false.
        return AnythingPressed || MouseCursorManager.MouseMovedLastFrame ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
    }
}
