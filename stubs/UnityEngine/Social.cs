// Stand-in for the engine's Social API: the local user is never signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        class LocalUser : ILocalUser
        {
            public string id
            {
                get { return "0"; }
            }

            public string userName
            {
                get { return string.Empty; }
            }

            public bool authenticated
            {
                get { return false; }
            }

            public void Authenticate(Action<bool> callback)
            {
                // Here sign-in always fails at once; in the engine, a platform with a social
                // service can sign the user in.
                callback(false);
            }
        }
    }
}
