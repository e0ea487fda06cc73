// Stand-in for the engine's social-platform IUserProfile: a user's id and name.
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }

        string userName { get; }
    }
}
