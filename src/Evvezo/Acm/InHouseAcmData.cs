/*
 * Serializable containers for an init configuration: a config carries keys, a timestamp, an API
 * address and a list of song entries, and each song entry carries its own list of content links.
 * Song and content fields default to empty strings and every list starts empty, while the config's
 * own string fields start null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Evvezo.Acm
{
    [System.Serializable]
    public class InHouseAcmInitConfig
    {
        public string secret_key;
        public string bundle_id;
        public string timestamp;
        public string url_api;
        /// <summary>
        /// The helper's init callback receives a newly constructed config, so this list is empty
        /// there.
        /// </summary>
        public List<CrossElement> data = new List<CrossElement>();
    }

    [System.Serializable]
    public class CrossElement
    {
        public string song_name = string.Empty;
        public string author_name = string.Empty;
        public string song_id = string.Empty;
        public string game_id = string.Empty;
        public string IdShow = string.Empty;
        public string ThemeId = string.Empty;
        public string Velocity = string.Empty;
        public string Diamon_Unlock = string.Empty;
        public string isTutorial = string.Empty;
        public string rotateScale = string.Empty;
        public string rotateFrequency = string.Empty;
        public string Level_Unlock = string.Empty;
        public List<ContentElement> content_link = new List<ContentElement>();
    }
    [System.Serializable]
    public class ContentElement
    {
        public string file_type = string.Empty;
        public string content_link = string.Empty;
        public string id = string.Empty;
        public string content_name = string.Empty;
    }    
}
