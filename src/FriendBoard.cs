/*
 * Logs into Facebook when the board is shown, then fetches up to 100 friend ids from the Graph API
 * into listFriend. Success or failure is reported through an optional bool callback.
 */
using System;
using System.Collections.Generic;
using Evvezo.Utils;
using RenbeVik.GMConsole;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Pathfinding.Serialization.JsonFx;

public class FriendBoard : MonoBehaviour
{
    private List<string> listFriend;
    private Action<bool> onComplete;

    public void OnShow()
    {
        LoginFacebook();
    }

    private void LoginFacebook()
    {
        SingletonMono<FacebookManager>.instance.FBLogin(delegate (CallbackFromFacebook callbackFromFacebook)
        {
            OnCompleteLoginFB(callbackFromFacebook);
        });
    }

    private void OnCompleteLoginFB(CallbackFromFacebook callbackFromFacebook)
    {
        // The callback's content is ignored; only the SDK's current login state decides whether
        // friends are fetched.
        if (FB.IsLoggedIn)
        {
            InitialFriendData(onComplete);
        }
    }

    private void InitialFriendData(Action<bool> onComplete = null)
    {
        FB.API("me/friends?fields=id,name&limit=100", HttpMethod.GET, delegate (IGraphResult resGetInfo)
        {
            // The list is replaced on every response, so a failed or cancelled request leaves it
            // empty rather than holding older ids.
            listFriend = new List<string>();
            if (!resGetInfo.Cancelled && string.IsNullOrEmpty(resGetInfo.Error))
            {
                try
                {
                    // A malformed payload or a null cast result makes this or the loop throw,
                    // which the catch reports as false.
                    FBFriendQuery query = JsonReader.Deserialize(resGetInfo.RawResult, typeof(FBFriendQuery)) as FBFriendQuery;

                    for (int i = 0; i < query.data.Count; i++)
                    {
                        listFriend.Add(query.data[i].id);
                    }
                    onComplete?.Invoke(true);
                }
                catch (Exception)
                {
                    onComplete?.Invoke(false);
                }
            }
            else
            {
                onComplete?.Invoke(false);
            }
        });
    }
}
