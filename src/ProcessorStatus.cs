/// <summary>
/// What a RoleInputProcessor reports each frame: ACTIVE when its device was used this frame, IDLE
/// when the device is present but unused, UNAVAILABLE when the device is absent.
/// </summary>
public enum ProcessorStatus
{
    ACTIVE,
    IDLE,
    UNAVAILABLE
}
