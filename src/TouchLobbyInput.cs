using UnityEngine;
using ControlTypes;

/// <summary>
/// The touchscreen in the lobby. Touch players drag their buttons and press the lobby's buttons
/// directly, so this processor never moves or selects.
/// </summary>
public class TouchLobbyInput : RoleInputProcessor, LobbyInput.Processor, TouchProcessor
{
    public bool MoveUp { get { return false; } }
    public bool MoveDown { get { return false; } }
    public bool MoveLeft { get { return false; } }
    public bool MoveRight { get { return false; } }
    public bool Select { get { return false; } }
    public bool Back { get { return false; } }
    public bool AnythingPressed { get; private set; }

    public string Label { get { return "Touchscreen"; } }
    public PlayerID? PlayerID { get { return null; } }

    public override ProcessorStatus ProcessInput()
    {
        AnythingPressed = Input.touchCount > 0;

        // Like the touch menu input, available only on touchscreen setups.
        return AnythingPressed ? ProcessorStatus.ACTIVE : (Utility.UseTouchscreen ? ProcessorStatus.IDLE : ProcessorStatus.UNAVAILABLE);
    }
}
