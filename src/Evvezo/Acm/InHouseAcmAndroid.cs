/*
 * Bridges Unity game code to an Android Java library by making static JNI calls on one Java class.
 * Initialize is a coroutine that starts the library and sets the ready flag that IsInitReady
 * reports. The song-file and song-event methods do not check that flag. They open a new
 * AndroidJavaClass handle on each call and pass their arguments straight through.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Evvezo.Acm
{
    public class InHouseAcmAndroid : InHouseAcmProvider
    {
        public const string NAME = "ACM";
        private string APP_KEY = string.Empty;
        bool initialized = false;
        
        AndroidJavaClass javaClass = null;
        AndroidJavaObject toastExample = null;

        AndroidJavaObject activityContext = null;
        /// <summary>
        /// Fully qualified Java class name that every call here resolves. It must match the class
        /// shipped in the Android library, or each call throws.
        /// </summary>
        const string PackageClassName = "acm.evvezo.vn.sdk.ACMManager";

        public InHouseAcmAndroid()
        {
        }

        public void ActiveLog(bool isShow)
        {
            // Sends the same semicolon-suffixed bundle id as SetCurrentBundleId, so this call and
            // that one have the same effect on the Java side.
            string bundleId = Application.identifier + ";";
            AndroidJavaClass ACMManager = new AndroidJavaClass(PackageClassName);
            ACMManager.CallStatic("setCurrentBundleId", bundleId);
        }

        public void SetCurrentBundleId()
        {
            // The identifier gets a trailing semicolon, so an identifier "a.b" is sent as "a.b;".
            string bundleId = Application.identifier + ";";
            AndroidJavaClass ACMManager = new AndroidJavaClass(PackageClassName);
            ACMManager.CallStatic("setCurrentBundleId", bundleId);

        }

        public void SetCurrentAppName()
        {
            AndroidJavaClass ACMManager = new AndroidJavaClass(PackageClassName);
            ACMManager.CallStatic("setCurrentAppName", Application.productName);
        }

        public void SetCurrentVersion()
        {
            AndroidJavaClass ACMManager = new AndroidJavaClass(PackageClassName);
            ACMManager.CallStatic("setCurrentVersion", Application.version);
        }

        /// <summary>
        /// Must be run through StartCoroutine. The string passed in is handed to the Java
        /// activeUnity method, and its int result is discarded.
        /// </summary>
        public override IEnumerator Initialize(string final)
        {
            // Resetting the flag first means a repeated Initialize reports not ready until the new
            // Java call has returned.
            initialized = false;
            try
            {
                Debug.Log("[ACM: ] Init ");
                javaClass = new AndroidJavaClass(PackageClassName);
                // An exception from the Java call is logged and ends the coroutine, so a failed
                // start leaves initialized false.
                javaClass.CallStatic<int>("activeUnity", final);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[ACM: ] Init failed " + ex);
                yield break;
            }

            OnEnabled();
            // IsInitReady reports this flag, set only once the Java start call returned.
            initialized = true;

            // The flag is already true here, so IsInitReady turns true about one second before the
            // coroutine itself finishes.
            yield return new WaitForSeconds(1);
        }

        public override void OnApplicationPaused(bool isPaused)
        {
            try
            {

            }
            catch (System.Exception ex)
            {

            }

        }

        public override void OnEnabled()
        {
            try
            {

            }
            catch (System.Exception ex)
            {

            }
        }

        public override bool IsInitReady()
        {
            return initialized;
        }

        public override string Name()
        {
            return NAME;
        }

        public override void GetFileMp3(string songId)
        {
            Debug.Log("[ACM: ] GetFileMp3 " + songId);
            // Reassigns the shared field on every call, so this works even if Initialize never ran
            // or failed. A missing Java class then throws to the caller instead of being logged.
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("getFileMp3", songId);
        }

        public override void GetFileMidi(string songId)
        {
            Debug.Log("[ACM: ] GetFileMidi " + songId);
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("getFileMidi", songId);
        }

        public override void EventSongStart(string songName, string songId, int level, string unlock)
        {
            javaClass = new AndroidJavaClass(PackageClassName);
            // Arguments are passed by position, so the Java method must take a string, a string,
            // an int and a string in this order.
            javaClass.CallStatic("eventSongStart", songName, songId, level, unlock);
        }

        public override void EventSongEnd(string songName, string songId, int level, string unlock)
        {
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("eventSongEnd", songName, songId, level, unlock);
        }

        public override void EventSongResult(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency)
        {
            javaClass = new AndroidJavaClass(PackageClassName);
            // Eight values are forwarded in order. The four ints after unlock go as progress,
            // score, playtime and currency.
            javaClass.CallStatic("eventSongResult", songName, songId, level, unlock, progress, score, playtime, currency);
        }

        public override void EventSongFail(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency, string challenge, string obstacle)
        {
            javaClass = new AndroidJavaClass(PackageClassName);
            // The same arguments as eventSongResult, with two trailing strings for challenge and
            // obstacle.
            javaClass.CallStatic("eventSongFail", songName, songId, level, unlock, progress, score, playtime, currency, challenge, obstacle);
        }

        /// <summary>
        /// Only writes the received string to the Unity log and changes no state.
        /// </summary>
        public void LogEvent(string eventData)
        {
            Debug.Log("[ACM: ] callback from Android " + eventData);
        }


    }
}
