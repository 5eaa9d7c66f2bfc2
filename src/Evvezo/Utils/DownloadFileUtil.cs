using System;
using System.Collections;
using RenbeVik.GMConsole;
using UnityEngine;

namespace Evvezo.Utils
{
    /// <summary>
    /// A finished download, handed to the caller's callback.
    /// </summary>
    public class ExtraInfoDownload
    {
        public WWW www;

        public ExtraInfoDownload(WWW www)
        {
            this.www = www;
        }
    }

    /// <summary>
    /// The game's downloads over WWW, run as coroutines on its own object.
    /// </summary>
    public class DownloadFileUtil : SingletonMono<DownloadFileUtil>
    {
        /// <summary>
        /// Downloads url (http or file://), reporting progress each frame. A download that fails, or
        /// isn't done within timeout seconds (0: no limit), is tried again up to retries more times;
        /// the callback then gets the last attempt.
        /// </summary>
        public void OnDownloadFile(string url, Action<ExtraInfoDownload> callback, Action<float> progress, float timeout = 0f, int retries = 0)
        {
            StartCoroutine(Download(url, callback, progress, timeout, retries));
        }

        private IEnumerator Download(string url, Action<ExtraInfoDownload> callback, Action<float> progress, float timeout, int retries)
        {
            for (int attempt = 0; ; attempt++)
            {
                WWW www = new WWW(url);
                float timeBegin = Time.time;
                while (!www.isDone && (timeout <= 0f || Time.time - timeBegin < timeout))
                {
                    if (progress != null)
                    {
                        progress(www.progress);
                    }
                    yield return null;
                }
                www.Dispose();

                if (string.IsNullOrEmpty(www.error) || attempt >= retries)
                {
                    callback(new ExtraInfoDownload(www));
                    yield break;
                }
            }
        }
    }
}
