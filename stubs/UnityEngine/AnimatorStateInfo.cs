// Stand-in for the engine's AnimatorStateInfo: which state an Animator layer is in; the host builds them.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        // fullPath is "Layer.State", e.g. "Base Layer.Ducking"; hashes are Animator.StringToHash of the names.
        public AnimatorStateInfo(string fullPath, string tag = "")
        {
            fullPathHash = Animator.StringToHash(fullPath);
            shortNameHash = Animator.StringToHash(fullPath.Substring(fullPath.LastIndexOf('.') + 1));
            tagHash = Animator.StringToHash(tag);
        }

        public int fullPathHash { get; }

        public int shortNameHash { get; }

        public int tagHash { get; }
    }
}
