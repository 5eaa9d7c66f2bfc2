// Stand-in for the Unity engine (UnityEngine.WWW): a download done for real through HttpClient (so
// http_proxy applies), or a file:// URL read from disk.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private readonly Task<FetchResult> task;
        private volatile float progressValue;
        private bool aborted;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(() => Fetch.Run(url, "GET", null, null, 0, p => progressValue = p));
        }

        public string url { get; }

        public bool isDone
        {
            get { return aborted || task.IsCompleted; }
        }

        public float progress
        {
            get { return task.IsCompleted ? 1f : progressValue; }
        }

        public string error
        {
            get { return aborted ? "Request aborted" : task.IsCompleted ? task.Result.Error : null; }
        }

        public byte[] bytes
        {
            get { return !aborted && task.IsCompleted && task.Result.Bytes != null ? task.Result.Bytes : new byte[0]; }
        }

        public AudioClip GetAudioClipCompressed()
        {
            return new AudioClip(Path.GetFileNameWithoutExtension(url.Split('?')[0]));
        }

        /// <summary>Aborts a download that isn't done.</summary>
        public void Dispose()
        {
            aborted = !task.IsCompleted;
        }
    }
}
