// Stand-in for the engine's WaitForSeconds: a coroutine yielding it resumes once that much scaled time has passed.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
