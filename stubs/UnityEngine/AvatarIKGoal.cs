// Stand-in for the engine's AvatarIKGoal: the limb an Animator IK target is for.
namespace UnityEngine
{
    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3,
    }
}
