using System;
using System.Collections.Generic;
using Facebook.Unity;
using RenbeVik.GMConsole;
using UnityEngine;

/// <summary>
/// The game's Facebook sign-in.
/// </summary>
public class FacebookManager : SingletonMono<FacebookManager>
{
    /// <summary>
    /// The read permissions that the friends list needs.
    /// </summary>
    private static readonly List<string> ReadPermissions = new List<string> { "public_profile", "user_friends" };

    /// <summary>
    /// Initializes the SDK when it isn't yet, logs in with the read permissions, then calls back with
    /// the login's outcome.
    /// </summary>
    public void FBLogin(Action<CallbackFromFacebook> callback)
    {
        if (!FB.IsInitialized)
        {
            FB.Init(() => LogIn(callback));
        }
        else
        {
            LogIn(callback);
        }
    }

    private void LogIn(Action<CallbackFromFacebook> callback)
    {
        FB.LogInWithReadPermissions(ReadPermissions, result =>
        {
            callback(new CallbackFromFacebook
            {
                isLoggedIn = FB.IsLoggedIn,
                cancelled = result.Cancelled,
                error = result.Error
            });
        });
    }
}

/// <summary>
/// A Facebook login's outcome.
/// </summary>
public class CallbackFromFacebook
{
    public bool isLoggedIn;
    public bool cancelled;
    public string error;
}

/// <summary>
/// The Graph answer to the friends query.
/// </summary>
[Serializable]
public class FBFriendQuery
{
    public List<FBFriendData> data = new List<FBFriendData>();
}

[Serializable]
public class FBFriendData
{
    public string id;
    public string name;
}
