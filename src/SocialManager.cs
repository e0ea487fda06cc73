using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Signs the local user in to Google Play Games, starting when it is first asked about;
/// DataManager waits for the answer before it loads.
/// </summary>
public static class SocialManager
{
    /// <summary>
    /// True once sign-in has answered, whether or not the user is signed in.
    /// </summary>
    public static bool AuthenticationFinished { get; private set; }

    static SocialManager()
    {
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(success => AuthenticationFinished = true);
    }

    /// <summary>
    /// The name of the player with this Google Play Games ID, or null when it is not known: only
    /// the signed-in user's name is.
    /// </summary>
    public static string GetName(string id)
    {
        var user = Social.localUser;
        return user.authenticated && user.id == id ? user.userName : null;
    }
}
