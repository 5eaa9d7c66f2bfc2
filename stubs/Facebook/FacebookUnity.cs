// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service that is not here. Plain:
// Init and login always succeed; the Graph query "me/friends" is answered from the JSON file named
// by FB_FRIENDS_FILE ({"data":[{"id":..,"name":..},..]}), honouring the query's fields and limit; with
// no such file the answer is an error. Callbacks come on the next frame, as the SDK's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal sealed class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; } = string.Empty;
        public bool Cancelled { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            EngineHost.Later(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>
        /// Login always succeeds once Init has run, grants every requested permission and never
        /// sets Cancelled. The real SDK shows a login dialog that the user can cancel or decline.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            EngineHost.Later(() =>
            {
                IsLoggedIn = IsInitialized;
                var result = new Result { Error = IsInitialized ? null : "FB.Init() has not been called" };
                result.RawResult = "{\"granted_permissions\":\"" + string.Join(",", permissions ?? new string[0]) + "\"}";
                callback?.Invoke(result);
            });
        }

        /// <summary>
        /// The method and formData are ignored and nothing goes over the network, whereas the real
        /// SDK sends a Graph API request with that method.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            EngineHost.Later(() => callback?.Invoke(Answer(query)));
        }

        private static Result Answer(string query)
        {
            var parts = query.Split('?');
            var arguments = (parts.Length > 1 ? parts[1] : string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=')).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : string.Empty);
            var file = Environment.GetEnvironmentVariable("FB_FRIENDS_FILE");
            if (!IsLoggedIn || parts[0].Trim('/') != "me/friends" || string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return new Result { Error = "(#200) The user hasn't authorized the application to perform this action" };
            }

            string limit;
            var friends = ((JArray)JObject.Parse(File.ReadAllText(file))["data"]).Cast<JObject>();
            if (arguments.TryGetValue("limit", out limit))
            {
                friends = friends.Take(int.Parse(limit));
            }
            string fields;
            if (arguments.TryGetValue("fields", out fields))
            {
                var wanted = fields.Split(',');
                friends = friends.Select(f => new JObject(f.Properties().Where(p => wanted.Contains(p.Name))));
            }
            return new Result { RawResult = new JObject(new JProperty("data", new JArray(friends))).ToString() };
        }
    }
}

namespace Pathfinding.Serialization.JsonFx
{
    /// <summary>Stand-in for JsonFx's reader: hands on to Newtonsoft.Json.</summary>
    public static class JsonReader
    {
        public static object Deserialize(string value, Type type)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(value, type);
        }
    }
}
