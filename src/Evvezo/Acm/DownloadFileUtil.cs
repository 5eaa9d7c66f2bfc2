using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Evvezo.ACM
{
    /// <summary>
    /// The content SDK's downloads and report posts, run as coroutines on its own object.
    /// </summary>
    public class DownloadFileUtil : SingletonAcm<DownloadFileUtil>
    {
        /// <summary>
        /// Downloads url once however many callers wait for it; each waiting callback gets the result.
        /// timeout is in seconds.
        /// </summary>
        public void OnDownloadFile(string url, Action<ExtraInfoDownload> onComplete, Action<float> onProgress, float timeout)
        {
            if (ResourceLoaderManager.Instance.PushToQueue(url, onComplete))
            {
                StartCoroutine(Download(url, onProgress, timeout));
            }
        }

        private IEnumerator Download(string url, Action<float> onProgress, float timeout)
        {
            float timeBegin = Time.time;
            float progress = 0f;
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.timeout = (int)timeout;
            UnityWebRequestAsyncOperation operation = request.SendWebRequest();
            while (!operation.isDone)
            {
                if (onProgress != null && request.downloadProgress != progress)
                {
                    progress = request.downloadProgress;
                    onProgress(progress);
                }
                yield return null;
            }
            ResourceLoaderManager.Instance.DispathQueue(url, new ExtraInfoDownload(request, Time.time - timeBegin, 0));
        }

        /// <summary>
        /// Posts the JSON report; calls back with the request when it succeeded, with null when it failed.
        /// </summary>
        public IEnumerator OnReportToServerRoutine(string url, string json, Action<UnityWebRequest> callback)
        {
            UnityWebRequest request = UnityWebRequest.Post(url, json, "application/json");
            yield return request.SendWebRequest();
            if (callback != null)
            {
                callback(string.IsNullOrEmpty(request.error) ? request : null);
            }
        }
    }
}
