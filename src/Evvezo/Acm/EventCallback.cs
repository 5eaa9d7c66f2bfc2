/*
 * A Unity component with a lazily created static instance and a set of public static strings. Some
 * are readable error messages for config, mp3, midi and connection failures. Others are event
 * names for the song, config, mp3, midi and download stages. The strings are static and not
 * readonly, so any code can read them without the instance, and an assignment anywhere changes
 * them for every reader.
 */
using UnityEngine;

namespace Evvezo.ACM
{
public class EventCallback :  MonoBehaviour
{
    /// <summary>
    /// The field is public, so code can set it directly and skip the getter. The getter only
    /// creates an object while this field compares equal to null.
    /// </summary>
    public static EventCallback instance;
    /// <summary>
    /// Returns the static instance and creates one on its own object on first access when none is
    /// assigned.
    /// </summary>
    public static EventCallback Instance
    {
        get
        {
            // Unity's == treats a destroyed component as null. Once the object is destroyed, the
            // next access builds a new GameObject named "EventCallback".
            if (instance == null)
            {
                instance = new GameObject("EventCallback").AddComponent<EventCallback>();
            }
            return instance;
        }
    }

    //get config
    public static string request_timeout = "Can\'t connect to config server.";

    // mp3
    public static string request_config_timeout = "Request config file timed out.";
    /// <summary>
    /// These messages name which step failed, either fetching or parsing the config, or downloading
    /// an mp3 or midi file.
    /// </summary>
    public static string parse_config_failed = "Can\'t parse config data.";
    public static string config_not_found_mp3 = "Can\'t get mp3 file, missing config information.";
    public static string config_not_found_midi = "Can\'t get midi file, missing config information.";
    public static string get_mp3_timeout = "Failed to download mp3 file, request timed out.";
    public static string get_midi_timeout = "Failed to download midi file, request timed out.";

    /// <summary>
    /// Each event name holds the same text as its field name. For example song_start holds
    /// "song_start".
    /// </summary>
    public static string song_start = "song_start";
    public static string song_end = "song_end";
    public static string song_result = "song_result";
    public static string song_fail = "song_fail";
    public static string init_api_start = "init_api_start";
    public static string init_api_fail = "init_api_fail";
    public static string init_api_success = "init_api_success";
    public static string get_config_start = "get_config_start";
    public static string get_config_fail = "get_config_fail";
    public static string get_config_success = "get_config_success";
    public static string get_mp3_start = "get_mp3_start";
    public static string get_mp3_fail = "get_mp3_fail";
    public static string get_mp3_success = "get_mp3_success";
    public static string get_midi_start = "get_midi_start";
    public static string get_midi_fail = "get_midi_fail";
    public static string get_midi_success = "get_midi_success";

    //song start dot request
    public static string song_request = "song_request";
    public static string song_request_received = "song_request_received";
    //song start dot request

    //song start content already
    public static string download_content_mp3_start = "download_content_mp3_start";
    public static string download_content_mp3_finish = "download_content_mp3_finish";
    public static string download_content_midi_start = "download_content_midi_start";
    public static string download_content_midi_finish = "download_content_midi_finish";
    public static string start_download_midi_link = "start_download_midi_link";
    public static string start_download_mp3_link = "start_download_mp3_link";
    //song start content already

    //default value error
    public static string getConfigKeyUrlNull = "Key acm null or url null";
    public static string getConfigNull = "Get config response null";
    public static string getConfigCreated = "The config has been initialized";
    public static string getConfigUrlNull = "Get config url null";
    public static string getConfigKeyNull = "Get config key null";
    public static string configNull = "Config null";
    public static string mp3SongidNull = "Song id null";
    public static string mp3UrlIsEmpty = "Mp3 url is empty";
    public static string SongDataEmpty = "Song not is list config acm";
    public static string getMp3FileCacheNull = "Get mp3 file cache null";
    public static string getMp3FileTimeOut = "Get mp3 file time out";

    public static string songIdNull = "Song Id null";
    /// <summary>
    /// Holds the same text as songIdNull, so the message alone does not show which check produced
    /// it.
    /// </summary>
    public static string midiSongIdNull = "Song Id null";
    public static string midiUrlIsEmpty = "Midi url is empty";
    public static string getMidiFileCacheNull = "Get midi file cache null";
    public static string getMidiFileTimeOut = "Get midi file time out";

    /// <summary>
    /// Connection message used for downloads of either file type.
    /// </summary>
    public static string getFileNoConnect = "Cannot download the files. Please check your connection!";
}
}
