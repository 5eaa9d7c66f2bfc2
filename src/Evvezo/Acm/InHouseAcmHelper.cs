/*
 * Coordinates ACM providers from a scene object that persists across scene loads. Initialize
 * builds the provider map once and asks Unity for the advertising identifier. From it, Initialize
 * builds an "id;product;key;" string, wires each provider's callbacks to this object's handlers
 * and starts the provider's Initialize coroutine. File requests and song events go to the first
 * provider in the list, so Initialize must run before them. An empty file result starts a
 * two-second timeout coroutine that repeats the request until a shared attempt counter passes
 * MAX_RETRY_CONNECT, while LogEvent turns "name^value" messages into the matching success handler.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Evvezo.Acm
{
    public class InHouseAcmHelper : SingletonAcm<InHouseAcmHelper>
    {
        /// <summary>
        /// Serialized key that becomes the third ';'-separated segment of the init string.
        /// </summary>
        [SerializeField]
        private string keyAcm;
        private bool initialized;

        public Action EventInitFail;
        public Action<InHouseAcmInitConfig, string> EventInitSuccess;

        /// <summary>
        /// Caller handlers stored per request; each new request replaces the previous ones, and a
        /// timeout coroutine clears the fail handler to stop retrying.
        /// </summary>
        public Action EventGetFileMp3Fail;
        public Action<string> EventGetFileMp3Success;
        public Action EventGetFileMidiFail;
        public Action<string> EventGetFileMidiSuccess;
        
        private static InHouseAcmHelper instance;
        [SerializeField]
        private bool isShowLog = true;
        /// <summary>
        /// Only names equal to InHouseAcm.NAME create a provider; ActiveAcm skips any other name in
        /// this list.
        /// </summary>
        [SerializeField]
        List<string> acmProviders = new List<string>()
        {
            InHouseAcm.NAME
        };

        private Dictionary<string, InHouseAcmProvider> acmProvidersMap =
            new Dictionary<string, InHouseAcmProvider>();

        /// <summary>
        /// Providers in the order of acmProviders; element 0 serves every file request and song
        /// event.
        /// </summary>
        private List<InHouseAcmProvider> interstitialProviders = new List<InHouseAcmProvider>();
        private List<InHouseAcmProvider> rewardVideoProviders = new List<InHouseAcmProvider>();

        private int iInterstitalProvider;
        private float interstitialShownTime = 0;

        private int iRewardVideoProvider;
        private string advertisingId = string.Empty;
        /// <summary>
        /// Serialized, so a value set in the inspector replaces the default of 5.
        /// </summary>
        [SerializeField]
        private int MAX_RETRY_CONNECT = 5;
        /// <summary>
        /// Attempt counter shared by mp3 and midi retries; each new request resets it to 0.
        /// </summary>
        private int indexTimeout = 0;
        /// <summary>
        /// Remembered so the timeout coroutines can repeat the last request.
        /// </summary>
        private string songId = string.Empty;
        private string songName = string.Empty;

        public string GetAdsId()
        {
            return advertisingId;
        }
        /// <summary>
        /// Tries the cached instance, then a scene instance, then creates a GameObject carrying the
        /// component, so a first access from any script yields a usable component.
        /// </summary>
        public static InHouseAcmHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<InHouseAcmHelper>();
                }
                if (instance == null)
                {
                    instance = new GameObject("InHouseAcmHelper").AddComponent<InHouseAcmHelper>();
                }
                return instance;
            }
        }

        public InHouseAcmProvider GetAdsProvider(string name)
        {
            if (acmProvidersMap.ContainsKey(name))
            {
                return acmProvidersMap[name];
            }
            return null;
        }

        public bool IsAdsProviderInitialized(string adsProviderName)
        {
            if (!acmProvidersMap.ContainsKey(adsProviderName))
            {
                return false;
            }
            return acmProvidersMap[adsProviderName].IsInitReady();
        }

        void OnApplicationPause(bool isPaused)
        {
            foreach (InHouseAcmProvider providerEntry in this.acmProvidersMap.Values)
            {
                providerEntry.OnApplicationPaused(isPaused);
            }
        }
        /// <summary>
        /// The first instance to wake becomes the singleton; a later duplicate removes only its
        /// component, not its GameObject.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (this != instance)
            {
                Destroy(this);
            }
        }
        void Start()
        {
            // Keeps the object alive across scene loads, together with the provider coroutines it
            // runs.
            DontDestroyOnLoad(this.gameObject);
        }

        public void Initialize(Action<InHouseAcmInitConfig, string> onInitComplete)
        {
            // Providers are built before the async request so the map already exists when the
            // callback wires them.
            this.ActiveAcm();

            // Send to service idfv or AdId data and listen config
            Application.RequestAdvertisingIdentifierAsync(
               (advertising, trackingEnabled, error) =>
               {
                   advertisingId = advertising;
                   if (advertisingId == null)
                   {
                       advertisingId = string.Empty;
                   }

                   // A null or empty identifier stops here: no provider starts and onInitComplete
                   // is not called.
                   if (string.IsNullOrEmpty(advertisingId) == false)
                   {
                       // For example, id "abc", product "Game" and key "k" give "abc;Game;k;".
                       var final = advertisingId + ";";
                       final += Application.productName + ";";
                       final += keyAcm + ";";
                       ActiveEventAction(final, onInitComplete);
                   }
               });
        }

        private void ActiveEventAction(string final, Action<InHouseAcmInitConfig, string> onInitComplete)
        {
            // Handlers are assigned, not added, so a further call keeps one subscription on each
            // provider.
            EventInitSuccess = onInitComplete;

            // The coroutines run on this component, so disabling or destroying it stops provider
            // initialization.
            foreach (InHouseAcmProvider adsProvider in this.acmProvidersMap.Values)
            {
                adsProvider.OnInitFail = this.OnInitFail;
                adsProvider.OnInitSuccess = this.OnInitComplete;
                adsProvider.OnGetFileMp3Fail = this.OnGetFileMp3Fail;
                adsProvider.OnGetFileMp3Success = this.OnGetFileMp3Success;
                adsProvider.OnGetFileMidiFail = this.OnGetFileMidiFail;
                adsProvider.OnGetFileMidiSuccess = this.OnGetFileMidiSuccess;
                StartCoroutine(adsProvider.Initialize(final));
            }
        }

        private void ActiveAcm()
        {
            // Returning once the map has entries keeps a repeated Initialize from adding the same
            // key again, which Dictionary.Add would reject with an exception.
            if (this.acmProvidersMap != null && this.acmProvidersMap.Count > 0)
            {
                return;
            }

            if (this.acmProviders.Contains(InHouseAcm.NAME))
            {
                this.acmProvidersMap.Add(InHouseAcm.NAME, new InHouseAcm());
            }

            // Walks the configured names rather than the map, so the list keeps the configured
            // order.
            foreach (string providerName in this.acmProviders)
            {
                if (!this.acmProvidersMap.ContainsKey(providerName))
                {
                    continue;
                }

                var provider = this.acmProvidersMap[providerName];
                this.interstitialProviders.Add(provider);
            }
        }

        public void GetFileMp3(string songID, string songName, Action onGetFileMp3Fail, Action<string> onGetFileMp3Success)
        {
            // Resets the shared counter and stores the song so TimeOutGetFileMp3 can repeat this
            // request; a call made while another request is retrying replaces its handlers and
            // restarts the count.
            indexTimeout = 0;
            EventGetFileMp3Fail = onGetFileMp3Fail;
            EventGetFileMp3Success = onGetFileMp3Success;
            this.songId = songID.ToString();
            this.songName = songName;
            // Needs at least one provider, which exists only after Initialize ran with
            // InHouseAcm.NAME listed; otherwise the index throws.
            this.interstitialProviders[0].GetFileMp3(songID, songName, indexTimeout);
        }
        public void GetFileMidi(string songID, Action onGetFileMidiFail, Action<string> onGetFileMidiSuccess)
        {
            indexTimeout = 0;
            EventGetFileMidiFail = onGetFileMidiFail;
            EventGetFileMidiSuccess = onGetFileMidiSuccess;
            // songName keeps its earlier value; the midi path does not use it.
            this.songId = songID.ToString();
            this.interstitialProviders[0].GetFileMidi(songID, indexTimeout);
        }
        public void EventSongRequest(string songName, string songId)
        {
            this.interstitialProviders[0].EventSongRequest(songName, songId);
        }

        public void EventSongStart(string songName, string songId, int level, string unlock)
        {
            this.interstitialProviders[0].EventSongStart(songName, songId, level, unlock);
        }

        public void EventSongEnd(string songName, string songId, int level, string unlock)
        {
            this.interstitialProviders[0].EventSongEnd(songName, songId, level, unlock);
        }

        public void EventSongResult(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency)
        {
            this.interstitialProviders[0].EventSongResult(songName, songId, level, unlock, progress, score, playtime, currency);
        }
        public void EventSongFail(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency, string challenge, string obstacle)
        {
            this.interstitialProviders[0].EventSongFail(songName, songId, level, unlock, progress, score, playtime, currency, challenge, obstacle);
        }

        public void LogEvent(string eventData)
        {
            Debug.Log("ACM unity event " + eventData);
            // Messages take the form "name^value", so "mp3_success^/sdcard/a.mp3" calls
            // OnGetFileMp3Success with "/sdcard/a.mp3". A matched name without a '^' makes
            // array[1] throw, and any text after a second '^' is dropped.
            var array = eventData.Split('^');
            var methodName = array[0];
            // String.Compare without options is culture-sensitive, and 0 means the names are
            // equal; the names all differ, so at most one branch runs.
            if (String.Compare(methodName, InHouseEventCallback.init_success) == 0)
            {
                OnInitComplete(array[1]);
            }
            if (String.Compare(methodName, InHouseEventCallback.mp3_success) == 0)
            {
                OnGetFileMp3Success(array[1]);
            }
            if (String.Compare(methodName, InHouseEventCallback.midi_success) == 0)
            {
                OnGetFileMidiSuccess(array[1]);
            }
            if (String.Compare(methodName, InHouseEventCallback.song_start) == 0)
            {
            }
            if (String.Compare(methodName, InHouseEventCallback.song_end) == 0)
            {
            }
            if (String.Compare(methodName, InHouseEventCallback.song_result) == 0)
            {
            }
            if (String.Compare(methodName, InHouseEventCallback.song_fail) == 0)
            {
            }
        }

        private void OnInitFail()
        {
            if (this.EventInitFail != null)
            {
                this.EventInitFail();
            }
        }

        /// <summary>
        /// This is also the target of each provider's OnInitSuccess.
        /// </summary>
        private void OnInitComplete(string path)
        {
            if (this.EventInitSuccess != null)
            {
                if (!path.Contains("https://") && !path.Contains("file://"))
                {
                    path = string.Format("file://{0}", path);
                }
                // The caller's handler receives a newly constructed config and an empty string.
                var acmdata = new InHouseAcmInitConfig();
                EventInitSuccess(acmdata, string.Empty);
            }
        }
        private void OnGetFileMp3Fail()
        {
            if (this.EventGetFileMp3Fail != null)
            {
                this.EventGetFileMp3Fail();
            }
        }
        /// <summary>
        /// A non-empty result resets the counter, cancels any pending retry and delivers the data;
        /// a null or empty result schedules a retry only while a fail handler is set.
        /// </summary>
        private void OnGetFileMp3Success(string data)
        {
            if (string.IsNullOrEmpty(data) == false)
            {
                if (this.EventGetFileMp3Success != null)
                {
                    indexTimeout = 0;
                    // The string form is used for both start and stop because StopCoroutine by
                    // name only stops coroutines that were started by that name.
                    StopCoroutine("TimeOutGetFileMp3");
                    EventGetFileMp3Success(data);                    
                }
            }
            else
            {
                if (this.EventGetFileMp3Fail != null)
                {
                    StopCoroutine("TimeOutGetFileMp3");
                    StartCoroutine("TimeOutGetFileMp3");   
                }
            }
        }
        /// <summary>
        /// Trace with MAX_RETRY_CONNECT at 5: the first empty reply raises the count to 1, and two
        /// seconds later the request is repeated with retryTime 1. Retries 1 through 5 follow, and
        /// the sixth empty reply raises the count to 6, so two seconds later the fail handler runs.
        /// </summary>
        private IEnumerator TimeOutGetFileMp3()
        {
            indexTimeout += 1;
            yield return new WaitForSeconds(2f);
            if (indexTimeout > MAX_RETRY_CONNECT)
            {
                EventGetFileMp3Fail();
                // Clearing the handler stops further retries, because both the restart in
                // OnGetFileMp3Success and the repeat request below check it.
                EventGetFileMp3Fail = null;
                yield break;
            }
            if (this.EventGetFileMp3Fail != null)
            {
                this.interstitialProviders[0].GetFileMp3(songId, songName, indexTimeout);
            }
        }
        private void OnGetFileMidiFail()
        {
            if (this.EventGetFileMidiFail != null)
            {
                this.EventGetFileMidiFail();
            }
        }
        private void OnGetFileMidiSuccess(string data)
        {
            if (string.IsNullOrEmpty(data) == false)
            {
                if (this.EventGetFileMidiSuccess != null)
                {
                    indexTimeout = 0;
                    StopCoroutine("TimeOutGetFileMidi");
                    EventGetFileMidiSuccess(data);
                }
            }
            else
            {
                if (this.EventGetFileMidiFail != null)
                {
                    StopCoroutine("TimeOutGetFileMidi");
                    StartCoroutine("TimeOutGetFileMidi");
                }
            }
        }
        /// <summary>
        /// Same retry cycle as TimeOutGetFileMp3, for midi requests, sharing the same counter.
        /// </summary>
        private IEnumerator TimeOutGetFileMidi()
        {
            indexTimeout += 1;
            yield return new WaitForSeconds(2f);
            if (indexTimeout > MAX_RETRY_CONNECT)
            {
                EventGetFileMidiFail();
                EventGetFileMidiFail = null;
                yield break;
            }
            if (this.EventGetFileMidiFail != null)
            {
                this.interstitialProviders[0].GetFileMidi(songId, indexTimeout);
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive match on the whole string: ".mp3" gives true, ".MP3" or "a.mp3"
        /// give false, and null throws.
        /// </summary>
        public bool AcceptMp3(string name)
        {
            if (name.Equals(".mp3"))
            {
                return true;
            }
            return false;
        }
    }
}
