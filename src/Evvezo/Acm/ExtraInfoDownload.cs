/*
 * Bundles a UnityWebRequest with a download time and a retry count, and exposes the request's
 * error, bytes, text and url through properties that tolerate a null request. Without a request,
 * error, text and url return an empty string, but bytes returns null, so callers must check bytes
 * separately.
 */
using UnityEngine.Networking;

namespace Evvezo.ACM
{
    public class ExtraInfoDownload
    {
        /// <summary>
        /// Can be null. Every getter checks it before reading it.
        /// </summary>
        private UnityWebRequest webRequest = null;
        public float timeDownload = 0;
        public int retryTime = 0;

        public ExtraInfoDownload(UnityWebRequest _webRequest, float _timeDownload, int _retryTime)
        {
            webRequest = _webRequest;
            timeDownload = _timeDownload;
            retryTime = _retryTime;
        }

        public string error
        {
            get
            {
                if (webRequest != null)
                    return webRequest.error;

                return string.Empty;
            }
        }

        public byte[] bytes
        {
            get
            {
                // Only the request is checked for null. The download handler is read as it is.
                if (webRequest != null)
                    return webRequest.downloadHandler.data;
                return null;
            }
        }

        public string text
        {
            get
            {
                if (webRequest != null)
                    return webRequest.downloadHandler.text;
                return string.Empty;
            }
        }

        public string url
        {
            get
            {
                if (webRequest != null)
                    return webRequest.url;
                return string.Empty;
            }
        }
    }
}
