/*
 * Payload classes for analytics events. Each one pairs an event_name with the fields that event
 * needs and a nested DataRequest holding app and device context. They are marked [Serializable]
 * with public fields, so Unity serialization writes every field under its declared name. They have
 * no access modifier, which makes them internal to this assembly. Every list and nested object
 * starts out initialised, so a new payload never has null members.
 */
using System;
using System.Collections.Generic;
namespace Evvezo.ACM
{
    /// <summary>
    /// Context attached to each event: app and SDK versions, product, platform, language, IP,
    /// device description and advertising id.
    /// </summary>
    [Serializable]
    class DataRequest
    {
        public string version_apk = string.Empty;
        public string version_sdk = string.Empty;
        public string product_id = string.Empty;
        public string product_name = string.Empty;
        public string platform = string.Empty;
        public string device_language = string.Empty;
        public string device_ip = string.Empty;
        public string device_info = string.Empty;
        public string device_advertising_id = string.Empty;
        /// <summary>
        /// Held as a long and defaulting to 0, so an event built without setting it reports a
        /// timestamp of 0.
        /// </summary>
        public long device_ts = 0;
    }

    /// <summary>
    /// Song start and song end have the same shape: name, id, unlock as text, level, and content
    /// ids.
    /// </summary>
    [Serializable]
    class DataSongStartRequest
    {
        public string event_name = string.Empty;
        public string song_name = string.Empty;
        public string song_id = string.Empty;
        public string unlock = string.Empty;
        public int level;
        /// <summary>
        /// Starts as an empty list, so the payload serializes as an empty array rather than null.
        /// </summary>
        public List<string> content_id = new List<string>();
        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataSongEndRequest
    {
        public string event_name = string.Empty;
        public string song_name = string.Empty;
        public string song_id = string.Empty;
        public string unlock = string.Empty;
        public int level;
        public List<string> content_id = new List<string>();

        public DataRequest dataRequest = new DataRequest();
    }

    /// <summary>
    /// Adds progress, score, playtime and currency to the song start fields, all as ints that
    /// default to 0.
    /// </summary>
    [Serializable]
    class DataSongResultRequest
    {
        public string event_name = string.Empty;
        public string song_name = string.Empty;
        public string song_id = string.Empty;
        public string unlock = string.Empty;
        public int level;
        public int progress;
        public int score;
        public int playtime;
        public int currency;
        public List<string> content_id = new List<string>();
        public DataRequest dataRequest = new DataRequest();
    }

    /// <summary>
    /// Holds the same numbers as the result payload, plus challenge and obstacle as free text.
    /// </summary>
    [Serializable]
    class DataSongFailRequest
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string song_name = string.Empty;
        public string unlock = string.Empty;
        public string challenge = string.Empty;
        public string obstacle = string.Empty;
        public int level;
        public int progress;
        public int score;
        public int playtime;
        public int currency;
        public List<string> content_id = new List<string>();
        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataGetConfigStartRequest
    {
        public string event_name = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }

    /// <summary>
    /// Fail events carry a reason string, which can hold one of the EventCallback messages.
    /// </summary>
    [Serializable]
    class DataGetConfigFailRequest
    {
        public string event_name = string.Empty;
        public string reason = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }

    /// <summary>
    /// Success and finish events report response_time and retry_time as ints. Their units are set
    /// by the caller.
    /// </summary>
    [Serializable]
    class DataGetConfigSuccessRequest
    {
        public string event_name = string.Empty;
        public  int response_time;
        public  int retry_time;

        public DataRequest dataRequest = new DataRequest();
    }

    /// <summary>
    /// The mp3 and midi payloads mirror each other: start has id and name, fail adds a reason,
    /// success adds times.
    /// </summary>
    [Serializable]
    class DataGetMp3StartRequest
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string song_name = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataGetMp3FailRequest
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string reason = string.Empty;
        public string song_name = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataGetMp3SuccessRequest
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string song_name = string.Empty;
        public  int response_time;
        public  int retry_time;
        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataGetMidiStartRequest
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string song_name = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataGetMidiFailRequest
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string reason = string.Empty;
        public string song_name = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataGetMidiSuccessRequest
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string song_name = string.Empty;
        public  int response_time;
        public  int retry_time;
        public DataRequest dataRequest = new DataRequest();
    }

    /// <summary>
    /// A song request and its received event share name and id, and the received event adds times.
    /// </summary>
    [Serializable]
    class DataSongRequest
    {
        public string event_name = string.Empty;
        public string song_name = string.Empty;
        public string song_id = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataSongRequestReceived
    {
        public string event_name = string.Empty;
        public string song_name = string.Empty;
        public string song_id = string.Empty;
        public  int response_time;
        public  int retry_time;
        public DataRequest dataRequest = new DataRequest();
    }

    // COntent_already
    [Serializable]
    class DataDownloadContentStart
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string song_name = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }

    [Serializable]
    class DataDownloadContentFinish
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string song_name = string.Empty;
        public  int response_time;
        public  int retry_time;

        public DataRequest dataRequest = new DataRequest();
    }

    /// <summary>
    /// source_type tells link downloads apart while the event fields stay shared.
    /// </summary>
    [Serializable]
    class DataStartDownloadLink
    {
        public string event_name = string.Empty;
        public string song_id = string.Empty;
        public string song_name = string.Empty;

        public string source_type = string.Empty;

        public DataRequest dataRequest = new DataRequest();
    }
}
