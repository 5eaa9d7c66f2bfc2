/*
 * Merges downloads of the same URL. PushToQueue records callbacks per URL and returns true only
 * for the first caller, which should start the download. Later callers join that URL's list and
 * get false. DispathQueue calls every stored callback with the result and then removes the URL, so
 * the next push for it starts a new download.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Evvezo.ACM
{
    public class ResourceLoaderManager  : SingletonAcm<ResourceLoaderManager>
    {
        /// <summary>
        /// Maps a URL to its waiting callbacks. A key exists only between the first push and the
        /// dispatch.
        /// </summary>
        private Dictionary<string, List<Action<ExtraInfoDownload>>> processQueue = new Dictionary<string, List<Action<ExtraInfoDownload>>>();
        

        public bool PushToQueue(string url, Action<ExtraInfoDownload> actionCallback)
        {
            List<Action<ExtraInfoDownload>> listAction = null;
            // TryGetValue leaves listAction null when the key is missing.
            processQueue.TryGetValue(url, out listAction);
            if (listAction == null)
            {
                listAction = new List<Action<ExtraInfoDownload>>();
                // A null callback still registers the URL, so a first push with null still returns
                // true.
                if (actionCallback != null)
                    listAction.Add(actionCallback);
                processQueue[url] = listAction;
                return true;
            }
            if (actionCallback != null)
                listAction.Add(actionCallback);

            return false;
        }

        public void DispathQueue(string url, ExtraInfoDownload info)
        {
            List<Action<ExtraInfoDownload>> listAction = null;
            processQueue.TryGetValue(url, out listAction);
            if(listAction != null)
            {
                // Callbacks run in the order they were pushed. For example, three pushes for one
                // URL return true, false and false, and one dispatch calls all three.
                for (int i = 0; i < listAction.Count; i++)
                {
                    if (listAction[i] != null)
                        listAction[i](info);
                }
                listAction.Clear();
                processQueue.Remove(url);
            }

        }

    }
}
