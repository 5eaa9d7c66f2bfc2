/*
 * A static store for the in-house config. SetInHouseAcmInitConfig saves the config and indexes its
 * entries by song_id into crossElementCache, and GetCrossElementSong reads from that cache.
 * GetUrlApi returns the config's url_api, or EventData.URL_API_REQUEST when there is no config or
 * the field is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;



namespace Evvezo.ACM
{
    public class Share : SingletonAcm<Share>
    {
        public static InitConfig InitConfig;
        public static Dictionary<string , CrossElement> crossElementCache;

        public static void SetInHouseAcmInitConfig(InitConfig InitConfig)
        {
            Share.InitConfig = InitConfig;

            // A null config or a null data list throws NullReferenceException here.
            SetCrossElementSong(Share.InitConfig.data);
        }
        public static InitConfig GetInHouseAcmInitConfig()
        {
            if (InitConfig == null)
            {
                // Stores a new empty config, whose url_api is empty, so GetUrlApi returns the
                // fallback after this.
                InitConfig = new InitConfig();
            }
             
            return  InitConfig;
        }

        public static string GetUrlApi()
        {
            if (InitConfig == null) return EventData.URL_API_REQUEST;
            string urlAPi = InitConfig.url_api;
            if (string.IsNullOrEmpty(InitConfig.url_api))
            {
                urlAPi = EventData.URL_API_REQUEST;
            }
            return urlAPi;
        }

        public static void SetCrossElementSong(List<CrossElement> crossElements)
        {

            // The cache is never cleared. Song ids missing from a newer config keep their earlier
            // entries.
            if (crossElementCache == null)
            {
                crossElementCache = new Dictionary<string, CrossElement>();
            }
            foreach (var item in crossElements)
            {
                if (!crossElementCache.ContainsKey(item.song_id))
                {
                    crossElementCache.Add(item.song_id , item);
                }
                else
                {
                    crossElementCache[item.song_id] = item;
                }
            }

        }

        public static CrossElement GetCrossElementSong(string songID)
        {
            Debug.Log("GetCrossElementSong " + songID);
            // Returns null both before any config is set and for an unknown id.
            if (crossElementCache == null) return null;
            if (crossElementCache.ContainsKey(songID))
            {
                return crossElementCache[songID];
            }

            return null;
        }

        public static bool IsNetworkCondition()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
