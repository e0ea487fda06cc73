// Stand-in for the engine's RuntimePlatform: what Application.platform reports (the engine's values).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }
}
