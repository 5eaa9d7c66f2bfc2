/*
 * Defines the config model and the abstract provider contract. InitConfig holds per-song
 * CrossElement entries, and each entry lists ContentElement items giving a file type, a link and
 * an id. IProvider declares a coroutine Initialize that reports an InitConfig and a string through
 * its callback. It also declares status checks, mp3 and midi fetches that answer with a bool and a
 * string, and one SendEvent method for each event stage. Its signatures line up with the payload
 * fields in the event classes.
 */
using System;
using System.Collections.Generic;

namespace Evvezo.ACM
{
    [System.Serializable]
    public class InitConfig
    {
        public List<CrossElement> data = new List<CrossElement>();
        /// <summary>
        /// Defaults to 0 when the config does not supply a timestamp.
        /// </summary>
        public long timestamp = 0;
        public string bundle_id = string.Empty;
        /// <summary>
        /// When this is empty, Share.GetUrlApi falls back to EventData.URL_API_REQUEST.
        /// </summary>
        public string url_api = string.Empty;
        public string game_name = string.Empty;
        public string link = string.Empty;
    }

    [System.Serializable]
    public class CrossElement
    {
        /// <summary>
        /// This is the key Share.SetCrossElementSong indexes on. A later element with the same id
        /// replaces an earlier one.
        /// </summary>
        public string song_id = string.Empty;
        public List<ContentElement> content_link = new List<ContentElement>();
    }
    [System.Serializable]
    public class ContentElement
    {
        public string file_type = string.Empty;
        public string content_link = string.Empty;
        public string id = string.Empty;
    }

    public abstract class IProvider
    {

        /// <summary>
        /// This is a public delegate field, so any holder can assign or replace it. It stays null
        /// until something assigns it.
        /// </summary>
        public Action OnInitFail;

        /// <summary>
        /// Call to initialize
        /// </summary>
        /// <param name="onInitComplete">Callback when initialize complete</param>
        /// <param name="keyAcm">Hidden key</param>
        /// <param name="urlGetConfig">Url get config file</param>
        /// <returns></returns>
        public abstract System.Collections.IEnumerator Initialize( Action<InitConfig, string> onInitComplete, string keyAcm, string urlGetConfig);

        /// <summary>
        /// Status checks with no parameters. Each implementation decides what "getting" and "ready"
        /// mean.
        /// </summary>
        public abstract bool IsGettingConfig();
        public abstract bool IsInitReady();

        /// <summary>
        /// download file mp3
        /// </summary>
        /// <param name="onGetFileMp3Complete"></param>
        /// <param name="songID"></param>
        /// <param name="retryTime"></param>
        public abstract void GetFileMp3(Action<bool, string> onGetFileMp3Complete, string songID, int retryTime);

        /// <summary>
        /// download file midi
        /// </summary>
        /// <param name="onGetFileMidiComplete"></param>
        /// <param name="songID"></param>
        /// <param name="retryTime"></param>
        public abstract void GetFileMidi(Action<bool, string> onGetFileMidiComplete, string songID, int retryTime);
        /// <summary>
        /// The config events take an advertising id on start, a reason on failure, and a response
        /// time with a retry count on success.
        /// </summary>
        public abstract void SendEventConfigStart(string advertisingId);
        public abstract void SendEventConfigFail(string reason);
        public abstract void SendEventConfigSuccess(int response , int retryTime);

        public abstract void SendEventSongRequest(string songID);

        /// <summary>
        /// The song result and fail events take the same numeric fields as their payloads, and fail
        /// adds challenge and obstacle.
        /// </summary>
        public abstract void SendEventSongStart(string songID, int level, string unlock);
        public abstract void SendEventSongEnd(string songID, int level, string unlock);
        public abstract void SendEventSongResult(string songID, int level, string unlock, int progress, int score, int playtime, int currency);
        public abstract void SendEventSongFail(string songID, int level, string unlock, int progress, int score, int playtime, int currency, string challenge, string obstacle);
        public abstract void SendEventGetMp3Start(string songID);

        /// <summary>
        /// Mp3 stages in order: the link with its URL, the download start, failure with a reason,
        /// and success and finish with timings.
        /// </summary>
        public abstract void SendEventStartDownloadMp3Link(string songID, string url);
        public abstract void SendEventDownloadContentMp3Start(string songID);
        public abstract void SendEventGetMp3Fail(string songID, string reason);
        public abstract void SendEventGetMp3Success(string songID, int responseTime , int retryTime );
        public abstract void SendEventDownloadContentMp3Finish(string songID, int responseTime , int retryTime);

        public abstract void SendEventGetMidiStart(string songID);

        /// <summary>
        /// Midi stages mirror the mp3 set one for one.
        /// </summary>
        public abstract void SendEventStartDownloadMidiLink(string songID, string url);
        public abstract void SendEventDownloadContentMidiStart(string songID);
        public abstract void SendEventGetMidiFail(string songID, string reason);
        public abstract void SendEventGetMidiSuccess(string songID, int responseTime, int retryTime);
        public abstract void SendEventDownloadContentMidiFinish(string songID, int responseTime, int retryTime);
        // add  for inhouse
        public abstract void setInHouseTestEventCallback(TestEvent callback);

    }
}
