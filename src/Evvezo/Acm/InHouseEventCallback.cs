/*
 * Holds the message names that the helper's LogEvent compares with the part of each message before
 * the first '^'. Instance creates a new GameObject on first use and does not search the scene for
 * one already placed.
 */
using UnityEngine;

namespace Evvezo.Acm
{
    public class InHouseEventCallback : MonoBehaviour
    {
        public static InHouseEventCallback instance;

        public static InHouseEventCallback Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("InHouseEventCallback").AddComponent<InHouseEventCallback>();
                }
                return instance;
            }
        }
        public static string song_start = "song_start";
        public static string song_end = "song_end";
        public static string song_result = "song_result";
        public static string song_fail = "song_fail";

        public static string init_success = "init_success";
        public static string mp3_success = "mp3_success";
        public static string midi_success = "midi_success";
    }
}
