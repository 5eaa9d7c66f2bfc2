/*
 * Forwards song downloads and song events to a static Java class through Unity's Android bridge,
 * logging each call before making it. The helper runs Initialize as a coroutine with its combined
 * id string, which goes to the Java "activeUnity" call. The ready flag that IsInitReady reports is
 * set only after that call succeeds. Song requests and events create a new AndroidJavaClass on
 * each call and pass their arguments straight through, so the Java side receives them in the order
 * these signatures declare.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Evvezo.Acm
{
    public class InHouseAcm : InHouseAcmProvider
    {
        /// <summary>
        /// The key under which the helper registers this provider, and the value Name returns.
        /// </summary>
        public const string NAME = "ACM";
        private bool initialized = false;


        /// <summary>
        /// Every static call below resolves this fully qualified Java class name.
        /// </summary>
        private const string PackageClassName = "acm.evvezo.vn.sdk.ACMManager";
        private string APP_KEY = string.Empty;
        /// <summary>
        /// Each method that uses this handle assigns a new one first, so none of them reads a
        /// handle left by an earlier call.
        /// </summary>
        private AndroidJavaClass javaClass;
        private AndroidJavaObject toastExample;
        private AndroidJavaObject activityContext;

        public void ActiveLog(bool isShow)
        {
            // The identifier is sent with ';' appended, so "com.example.game" becomes
            // "com.example.game;".
            string bundleId = Application.identifier + ";";
            AndroidJavaClass ACMManager = new AndroidJavaClass(PackageClassName);
            ACMManager.CallStatic("setCurrentBundleId", bundleId);
        }
        // Use this for set bundle ID application
        public void SetCurrentBundleId()
        {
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
        /// An exception from the Java call is logged and ends the coroutine, so initialized stays
        /// false.
        /// </summary>
        public override IEnumerator Initialize(string final)
        {
            // Cleared first so that IsInitReady reads false while a repeated initialization runs,
            // and stays false if it fails.
            initialized = false;
            // Only the Java calls sit in the try, because C# does not allow yield return inside a
            // try that has a catch; the wait at the end therefore runs outside it.
            try
            {
                Debug.Log("[ACM: ] Init ");
                javaClass = new AndroidJavaClass(PackageClassName);
                // The int that the Java method returns is not read.
                javaClass.CallStatic<int>("activeUnity", final);
            }
            catch (Exception e)
            {
                Debug.LogError("[ACM: ] Init failed " + e);
                yield break;
            }
            finally
            {

            }
            OnEnabled();

            // Set before the wait, so IsInitReady is already true one second before the coroutine
            // finishes.
            initialized = true;
            yield return new WaitForSeconds(1.0f);
        }

        public override void OnApplicationPaused(bool isPaused)
        {
            try
            {
            }
            catch (Exception e)
            {
            }
        }

        public override void OnEnabled()
        {
            try
            {
            }
            catch (Exception e)
            {
            }
        }

        public override bool IsInitReady()
        {
            return this.initialized;
        }

        public override string Name()
        {
            return NAME;
        }
        public override void GetFileMp3(string songId, string songName, int retryTime)
        {
            Debug.Log("[ACM: ] GetFileMp3 " + songId);
            // retryTime is the helper's attempt count: 0 for the first request, then 1, 2 and so
            // on from its timeout retries.
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("getFileMp3", songId, songName, retryTime);
        }
        public override void GetFileMidi(string songId, int retryTime)
        {
            Debug.Log("[ACM: ] GetFileMidi " + songId);
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("getFileMidi", songId, retryTime);
        }
        public override void EventSongRequest(string songName, string songId)
        {
            Debug.Log("[ACM: ] EventSongRequest " + songId);
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("eventSongRequest", songName, songId);
        }
        public override void EventSongStart(string songName, string songId, int level, string unlock)
        {
            Debug.Log("[ACM: ] EventSongStart " + songId);
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("eventSongStart", songName, songId, level, unlock);
        }
        public override void EventSongEnd(string songName, string songId, int level, string unlock)
        {
            Debug.Log("[ACM: ] EventSongEnd " + songId);
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("eventSongEnd", songName, songId, level, unlock);
        }
        public override void EventSongResult(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency)
        {
            Debug.Log("[ACM: ] EventSongResult " + songId);
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("eventSongResult", songName, songId, level, unlock, progress, score, playtime, currency);
        }
        public override void EventSongFail(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency, string challenge, string obstacle)
        {
            Debug.Log("[ACM: ] EventSongFail " + songId);
            javaClass = new AndroidJavaClass(PackageClassName);
            javaClass.CallStatic("eventSongFail", songName, songId, level, unlock, progress, score, playtime, currency, challenge, obstacle);
        }
        public void LogEvent(string eventData)
        {
            // Only logs the message; the helper's LogEvent is what parses messages.
            Debug.Log("[ACM: ] callback from Android " + eventData);
        }
    }
}
