// Stand-in for the engine's social-platform ILocalUser: the user of this device and their sign-in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}
