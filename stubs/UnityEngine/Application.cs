// Stand-in for the Unity engine (UnityEngine): application, device, time, logging, resources and
// JSON. Settings: UNITY_PERSISTENT_DATA_PATH, UNITY_OFFLINE=1.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    /// <summary>
    /// Only English exists here, so systemLanguage can report nothing else. Unity's enum lists many
    /// languages and reports the device's own.
    /// </summary>
    public enum SystemLanguage
    {
        English
    }

    public static class Application
    {
        private static readonly string deviceId = Guid.NewGuid().ToString();

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>
        /// identifier, productName and version are fixed strings in this stub, while Unity reads
        /// them from the build's player settings.
        /// </summary>
        public static string identifier
        {
            get { return "com.example.musicgame"; }
        }

        public static string productName
        {
            get { return "MusicGame"; }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        /// <summary>NotReachable while UNITY_OFFLINE is 1, read on every call.</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return Environment.GetEnvironmentVariable("UNITY_OFFLINE") == "1"
                    ? NetworkReachability.NotReachable
                    : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH, else a folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The StreamingAssets folder copied beside the build.</summary>
        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>Answers on the next frame with a device id made once per run.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            EngineHost.Later(() => delegateMethod(deviceId, true, string.Empty));
            return true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Desktop"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }

        /// <summary>
        /// No cap is applied, so a long stall gives one large step. Unity limits deltaTime to
        /// Time.maximumDeltaTime.
        /// </summary>
        internal static void Advance(float realSeconds)
        {
            deltaTime = realSeconds * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(bytes); }
        }
    }

    public static class Resources
    {
        /// <summary>Reads a TextAsset from the Resources folder beside the build; null when none has that path.</summary>
        public static Object Load(string path)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            var file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties and ignores SerializeField. Unity's JsonUtility
        /// handles only public fields and fields marked [SerializeField].
        /// </summary>
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
