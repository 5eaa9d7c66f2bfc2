/*
 * Runs a Unity component that loads a remote config through an ACMProvider, then fetches a song's
 * mp3 or midi file, saves it locally and reports progress and analytics events back to the
 * provider. Each request arms a timeout coroutine and, on failure, a retry coroutine; the stored
 * caller callbacks and the fields songId and indexTimeout are shared across these steps, and both
 * the mp3 and midi flows write them. A separate loop keeps JSON reports in an iBoxDB-backed queue
 * and resends them every routineCheck seconds while the network allows it. Start must run before
 * addRetryRequestEvent, because it builds the queue, and Initialize should run before GetFileMp3
 * or GetFileMidi, because it sets the key and config URL those flows reuse.
 */
using ACM;
using ACM.Persistance;
using ACM.Persistance.Dao;
using ACM.Persistance.Entities;
using ACM.Persistance.Helpers;
using ACM.Persistance.Repositories;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evvezo.ACM
{
    public class ACMSDK : SingletonAcm<ACMSDK>
    {
        /// <summary>
        /// Key passed to Initialize; it forms the config URL, and an empty key makes Initialize
        /// skip the network and use the in-house config.
        /// </summary>
        private string keyAcm;

        // Const varibles
        private int MAX_RETRY_CONNECT = 3;
        /// <summary>
        /// HOST, VERSION and the key are joined into urlGetConfig, so HOST must end in a slash, as
        /// VERSION does.
        /// </summary>
        private string HOST = "http://config-service.example/ACS/Config/";
        private string VERSION = "v2/";
        /// <summary>
        /// Empty until Initialize builds it; the later re-initialisations in the check-ready
        /// coroutines and OnApplicationFocus reuse whatever value it holds.
        /// </summary>
        private string urlGetConfig = string.Empty;

        // Timeout coroutine
        private IEnumerator TimeOutGetFileConfigCoroutine;
        /// <summary>
        /// Each timeout handle, like the config one above, holds the enumerator currently running
        /// so its Stop method can cancel it; the Stop methods reset it to null.
        /// </summary>
        private IEnumerator TimeOutMp3CheckReadyCoroutine;
        private IEnumerator TimeOutMidiCheckReadyCoroutine;
        private IEnumerator TimeOutGetFileMp3Coroutine;
        private IEnumerator TimeOutGetFileMidiCoroutine;
        private IEnumerator TimeOutRetryFileMidiCoroutine;
        private IEnumerator TimeOutRetryFileMp3Coroutine;

        // Interstitial variable
        private ACMProvider interstitialProviders = new ACMProvider();
        /// <summary>
        /// Song of the most recent GetFileMp3 or GetFileMidi call; retries, timeouts and events of
        /// both flows read it from here.
        /// </summary>
        private string songId = string.Empty;

        /// <summary>
        /// Attempt number, starting at 1. Retry coroutines raise it, and it is reset to 1 by a new
        /// request, a completed download or a final failure. It is passed to the provider and
        /// reported as the retry count.
        /// </summary>
        private int indexTimeout = 1;
        /// <summary>
        /// Pause between passes of checkRequestEvents, taken even when the network check fails.
        /// </summary>
        private long routineCheck = 30; // In seconds
        /// <summary>
        /// Once the queue holds this many reports, addRetryRequestEvent calls Dequeue before each
        /// Enqueue.
        /// </summary>
        private int queueLimit = 50;

        /// <summary>
        /// Set when a request starts; success handlers subtract it from the current time to report
        /// elapsed milliseconds.
        /// </summary>
        private DateTime timeBeginMp3 = new DateTime();
        private DateTime timeBeginMidi = new DateTime();

        /// <summary>
        /// The Fail callbacks double as "still pending" flags: timeout and retry code set them to
        /// null after reporting a final failure, and the retry paths run only while they are
        /// non-null.
        /// </summary>
        private Action<string> OnEventInitFail;
        private Action<InitConfig> OnEventInitSuccess;
        private Action<string> OnEventGetFileMp3Fail;
        private Action<ExtraInfoDownload, string> OnEventGetFileMp3Success;
        private Action<string> OnEventGetFileMidiFail;
        private Action<ExtraInfoDownload, string> OnEventGetFileMidiSuccess;
        /// <summary>
        /// The mp3 download reports its raw progress; the midi download adds 1, so one bar can show
        /// both downloads in sequence.
        /// </summary>
        public Action<float> OnEventPercentDownload;

        /// <summary>
        /// Static, so the database and repository are built once and shared by every instance;
        /// Start checks them for null before creating them.
        /// </summary>
        private static iBoxDB.LocalServer.DB _db;
        private static RequestRepository requestRepo;

        public bool IsAdsProviderInitialized(string adsProviderName)
        {
            // With no provider object there is nothing to query, so the answer is false; otherwise
            // the provider's own IsInitReady decides.
            if (interstitialProviders == null)
            {
                return false;
            }

            return interstitialProviders.IsInitReady();
        }

        void Start()
        {
            // Keeps this object, and with it the report loop and any pending timeout coroutines,
            // alive across scene loads.
            DontDestroyOnLoad(gameObject);

            if (_db != null)
            {
                Debug.LogWarning("ACM why you call twice ? ");
            }

            if (_db == null)
            {
                long version = 3;
                // The version number is passed through to BoxDbHelper as given.
                _db = BoxDbHelper.BuildDatabase(version);
                iBoxDB.LocalServer.DB.AutoBox auto = _db.Open();
                var requestAccess = new Dao<RequestEntity>(auto, "Request");
                // Only the first Start that finds the repository null builds it and calls
                // Initialize on it.
                if (requestRepo == null)
                {
                    requestRepo = new RequestRepository(requestAccess);
                    requestRepo.Initialize();
                }

            }
            Debug.Log("Database Init Success");

            // These enumerators are created but not started; each Start* helper replaces its one
            // with a fresh enumerator before running it.
            TimeOutGetFileConfigCoroutine = TimeOutGetFileConfig();
            TimeOutMp3CheckReadyCoroutine = TimeOutMp3CheckReady();
            TimeOutMidiCheckReadyCoroutine = TimeOutMidiCheckReady();
            TimeOutGetFileMp3Coroutine = TimeOutGetFileMp3();
            TimeOutGetFileMidiCoroutine = TimeOutGetFileMidi();
            TimeOutRetryFileMp3Coroutine = TimeOutRetryFileMp3();
            TimeOutRetryFileMidiCoroutine = TimeOutRetryFileMidi();

            // The report loop never exits, so it runs for the life of this object.
            StartCoroutine(checkRequestEvents());
        }

        public void addRetryRequestEvent(string json)
        {
            // Relies on requestRepo from Start. Example: with 50 reports stored, one is dequeued
            // and the new one added.
            if (requestRepo.Count() >= queueLimit)
            {
                requestRepo.Dequeue();
            }

            requestRepo.Enqueue(new RequestEntity { Json = json });
        }

        private bool IsAvailableForSendRequest()
        {
            // Sending depends only on Share.IsNetworkCondition.
            return Share.IsNetworkCondition();
        }

        /// <summary>
        /// Sends queued reports one after another, waiting for each send coroutine to finish before
        /// starting the next. Example: 3 reports and a working network give 3 sequential sends,
        /// then a 30 second pause.
        /// </summary>
        private IEnumerator checkRequestEvents()
        {
            while (true)
            {
                if (IsAvailableForSendRequest())
                {
                    string url = Share.GetUrlApi();
                    // The loop walks an array taken before sending, so Remove calls made inside
                    // the callbacks change the repository, not the sequence being iterated.
                    RequestEntity[] requests = requestRepo.TEntities.ToArray();
                    foreach (RequestEntity reqModel in requests)
                    {
                        yield return StartCoroutine(DownloadFileUtil.Instance.OnReportToServerRoutine(
                            url,
                            reqModel.Json,
                            delegate (UnityEngine.Networking.UnityWebRequest callback) 
                            {
                            // A non-null response removes the report just sent; a failed one stays
                            // queued for the next pass.
                            if (callback != null)
                            {
                                requestRepo.Remove(reqModel);
                            }
                        }));
                    }
                }

                yield return new WaitForSeconds(routineCheck);
            }
        }

        private void OnTrace(string method)
        {
            // Every trace line gets the same prefix so ACM logs can be filtered.
            Debug.Log("ACM | " + method);
        }

        // ----------------- SUPPER CALLBACK---------------------
        public void Initialize(string key, Action<string> onInitFail, Action<InitConfig> onInitSuccess)
        {
            // Stores the key, the URL and both callbacks before any branch, so the timeout and the
            // completion handler can reach them.
            OnTrace("Initialize with key " + key);
            keyAcm = key;
            // Example: key "abc" gives HOST followed by "v2/abc/ACM_Config.json".
            urlGetConfig = string.Format("{0}{1}{2}/ACM_Config.json", HOST, VERSION, keyAcm);
            OnEventInitFail = onInitFail;
            OnEventInitSuccess = onInitSuccess;

            if (string.IsNullOrEmpty(keyAcm))
            {
                // With no key, the cached in-house config is returned at once through the
                // caller's callbacks.
                OnCompleteInit(Share.GetInHouseAcmInitConfig(), EventCallback.getConfigKeyUrlNull);
            }
            else
            {
                // The 15 second timeout starts before the request; OnCompleteInit stops it when
                // the provider reports back.
                StartTimeOutGetFileConfigCoroutine();
                StartCoroutine(interstitialProviders.Initialize(OnCompleteInit, keyAcm, urlGetConfig));
            }
        }

        public string GetRandomSong()
        {
            // Picks one entry at random from the in-house config's data list. The method depends
            // on that config being present, and a new System.Random is made on every call. An
            // empty list makes Next(0) return 0, and indexing element 0 throws.
            InitConfig config = Share.GetInHouseAcmInitConfig();
            List<CrossElement> elements = config.data;

            System.Random random = new System.Random();
            int index = random.Next(elements.Count);
            return elements[index].song_id;
        }

        void OnCompleteInit(InitConfig dataConfig = null, string reason = "")
        {
            // Stopping the config timeout first keeps it from also reporting a failure for a
            // request that has completed.
            StopTimeOutGetFileConfigCoroutine();

            // Any non-null config counts as success; the reason argument does not affect the
            // outcome.
            if (dataConfig != null)
            {
                if (OnEventInitSuccess != null)
                {
                    OnEventInitSuccess(dataConfig);
                }
            }
            else if (OnEventInitFail != null)
            {
                OnEventInitFail(EventCallback.parse_config_failed);
                SendEventConfigFail(EventCallback.parse_config_failed);
            }
        }


        IEnumerator TimeOutGetFileConfig()
        {
            // Fires only if OnCompleteInit has not stopped it within 15 seconds.
            yield return new WaitForSeconds(15f);

            if (OnEventInitFail != null)
            {
                OnEventInitFail(EventCallback.request_config_timeout);
                SendEventConfigFail(EventCallback.request_config_timeout);
                // Clearing the callback prevents a second failure report when a late null config
                // arrives. A late non-null config still reaches the success callback, which is
                // left set.
                OnEventInitFail = null;
            }
        }

        public void GetFileMp3(string songID, Action<string> onGetFileMp3Fail, Action<ExtraInfoDownload, string> onGetFileMp3Success)
        {
            OnTrace("GetFileMp3");

            // An empty song id returns at once without calling either callback.
            if (string.IsNullOrEmpty(songID))
            {
                return;
            }

            // Resets the attempt counter and replaces any callbacks left from an earlier mp3
            // request.
            indexTimeout = 1;
            OnEventGetFileMp3Fail = onGetFileMp3Fail;
            OnEventGetFileMp3Success = onGetFileMp3Success;
            songId = songID;

            timeBeginMp3 = DateTime.Now;
            SendEventGetMp3Start(songId);

            // Without a usable local config, the provider is initialised again before any download
            // is requested.
            if (!CheckFileConfig())
            {
                StartTimeOutCheckMp3ReadyCoroutine();
            }
            else
            {
                // The 10 second timeout starts before the provider call; GetFileMp3Complete stops
                // it.
                StartTimeOutGetFileMp3Coroutine();
                interstitialProviders.GetFileMp3(GetFileMp3Complete, songID, indexTimeout);
            }
        }

        public void GetFileMidi(string songID, Action<string> onGetFileMidiFail, Action<ExtraInfoDownload, string> onGetFileMidiSuccess)
        {
            OnTrace("GetFileMidi");

            // Mirrors GetFileMp3 for midi, with its own callbacks and start time but the same
            // shared songId and attempt counter.
            if (string.IsNullOrEmpty(songID))
            {
                return;
            }

            indexTimeout = 1;
            OnEventGetFileMidiFail = onGetFileMidiFail;
            OnEventGetFileMidiSuccess = onGetFileMidiSuccess;

            songId = songID;
            timeBeginMidi = DateTime.Now;
            SendEventGetMidiStart(songId);

            if (!CheckFileConfig())
            {
                StartTimeOutCheckMidiReadyCoroutine();
            }
            else
            {
                StartTimeOutGetFileMidiCoroutine();
                interstitialProviders.GetFileMidi(GetFileMidiComplete, songID, indexTimeout);
            }

        }

        IEnumerator TimeOutMp3CheckReady()
        {
            // Init again
            StartTimeOutGetFileConfigCoroutine();
            // Waits for the whole re-initialisation to finish, guarded by the config timeout,
            // before checking whether a usable config now exists.
            yield return StartCoroutine(interstitialProviders.Initialize(OnCompleteInit, keyAcm, urlGetConfig));

            bool isFileConfigExist = CheckFileConfig();

            if (!isFileConfigExist)
            {
                // If the config is still missing, the failure is reported straight away and no
                // download is attempted.
                SendEventGetMp3Fail(songId, EventCallback.config_not_found_mp3);
                OnEventGetFileMp3Fail(EventCallback.config_not_found_mp3);
            }
            else
            {
                StopTimeOutCheckMp3ReadyCoroutine();
                StartTimeOutGetFileMp3Coroutine();
                // Same start sequence as the ready branch of GetFileMp3.
                interstitialProviders.GetFileMp3(GetFileMp3Complete, songId, indexTimeout);
            }
        }

        IEnumerator TimeOutMidiCheckReady()
        {
            // Init again
            StartTimeOutGetFileConfigCoroutine();
            // Same re-initialisation as the mp3 check, followed by the midi request.
            yield return StartCoroutine(interstitialProviders.Initialize(OnCompleteInit, keyAcm, urlGetConfig));

            bool isFileConfigExist = CheckFileConfig();

            if (!isFileConfigExist)
            {
                SendEventGetMidiFail(songId, EventCallback.config_not_found_midi);
                OnEventGetFileMidiFail(EventCallback.config_not_found_midi);
            }
            else
            {
                StopTimeOutCheckMidiReadyCoroutine();
                StartTimeOutGetFileMidiCoroutine();
                interstitialProviders.GetFileMidi(GetFileMidiComplete, songId, indexTimeout);
            }
        }

        private bool CheckFileConfig()
        {
            // A config counts as usable only when it exists and has a non-empty bundle_id.
            if (Share.GetInHouseAcmInitConfig() == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(Share.GetInHouseAcmInitConfig().bundle_id))
            {
                return false;
            }
            return true;
        }

        private void OnInitFail()
        {
            // Reports getConfigNull through the caller's init fail callback, if one is still set.
            if (OnEventInitFail != null)
            {
                OnEventInitFail(EventCallback.getConfigNull);
            }
        }

        // Get mp3 file

        void GetFileMp3Complete(bool isSuccess, string data)
        {
            // Receives results from the provider and from failed downloads. It stops the 10 second
            // request timeout first so that timeout cannot report a failure over a result already
            // received.
            StopTimeOutGetFileMp3Coroutine();

            if (isSuccess)
            {
                GetFileMp3Success(data);
            }
            else
            {
                RetryGetFileMp3Fail();
            }
        }

        void RetryGetFileMp3Fail()
        {
            // A null fail callback means a final failure was already reported, so no retry is
            // scheduled.
            if (OnEventGetFileMp3Fail != null)
            {
                // Stopping before starting keeps only one retry timer running; a fresh enumerator
                // is needed because a finished one cannot be restarted.
                StopTimeOutRetryFileMp3Coroutine();
                StartTimeOutRetryFileMp3Coroutine();
            }
        }

        void GetFileMp3Success(string urlFile)
        {
            // A result has arrived, so any pending retry is cancelled.
            StopTimeOutRetryFileMp3Coroutine();

            if (OnEventGetFileMp3Success != null)
            {
                // A copy already on disk is read through a file URI; otherwise the remote URL is
                // downloaded, and the link event is sent on every attempt while the content-start
                // event is sent only on the first.
                string urlFilePath = Utilities.GetLocalSongFilePath(urlFile);

                bool isFileExisted = Utilities.IsFileExist(Utilities.GetLocalFileName(urlFile));
                if (isFileExisted)
                {
                    urlFilePath = string.Format("file://{0}", urlFilePath);
                }
                else
                {
                    urlFilePath = urlFile;

                    SendEventStartDownloadMp3Link(songId, urlFile);
                    if (indexTimeout == 1)
                    {
                        SendEventDownloadContentMp3Start(songId);
                    }
                }

                // The same OnDownloadFile call handles both the local file URI and the remote URL.
                DownloadFileUtil.Instance.OnDownloadFile(urlFilePath, delegate (ExtraInfoDownload resultCallback)
                {
                    if (resultCallback != null && string.IsNullOrEmpty(resultCallback.error))
                    {
                        TimeSpan ts = DateTime.Now.Subtract(timeBeginMp3);

                        // This check runs before SaveFile, so it tells whether this pass actually
                        // downloaded new content. Only then is the download-finish event sent.
                        if (!Utilities.IsFileExist(Utilities.GetLocalFileName(urlFile)))
                        {
                            SendEventDownloadContentMp3Finish(songId, (int)ts.TotalMilliseconds, indexTimeout);
                        }

                        string fileName = Utilities.GetLocalFileName(urlFile);
                        // The bytes are always saved under the local name, and the caller receives
                        // the local path rather than the URL.
                        Utilities.SaveFile(resultCallback.bytes, fileName);
                        string urlFilePath2 = Utilities.GetLocalSongFilePath(fileName);

                        OnEventGetFileMp3Success(resultCallback, urlFilePath2);
                        // Example: success on the second attempt sends retryTime 2 along with the
                        // elapsed milliseconds, and then the counter returns to 1.
                        SendEventGetMp3Success((int)ts.TotalMilliseconds, indexTimeout);

                        indexTimeout = 1;
                    }
                    else
                    {
                        // A download error or a missing result goes back through the failure path, so
                        // it uses the same retry limit as a provider failure.
                        GetFileMp3Complete(false, "Failed to download mp3 file. " + resultCallback?.error);
                    }
                }, delegate (float progress)
                {
                    // Only positive progress values are passed to the listener, unchanged for mp3.
                    if (OnEventPercentDownload != null)
                    {
                        if (progress > 0)
                        {
                            OnEventPercentDownload(progress);
                        }
                    }

                }, 5f);
            }
        }

        IEnumerator TimeOutGetFileMp3()
        {
            // Runs only if no provider result stops it within 10 seconds.
            yield return new WaitForSeconds(10f);

            if (OnEventGetFileMp3Fail != null)
            {
                // The caller receives get_mp3_timeout while the provider event uses
                // getMp3FileTimeOut. Clearing the callback afterwards stops any later retry.
                OnEventGetFileMp3Fail(EventCallback.get_mp3_timeout);
                SendEventGetMp3Fail(songId, EventCallback.getMp3FileTimeOut);
                OnEventGetFileMp3Fail = null;
            }
        }

        IEnumerator TimeOutRetryFileMp3()
        {
            // The counter is raised before the one second pause. Example: failure on attempt 1
            // retries as 2, then as 3, and a third failure raises it to 4, which exceeds 3 and
            // ends with a final failure, so three provider calls are made in all.
            indexTimeout++;
            yield return new WaitForSeconds(1);
            if (indexTimeout > MAX_RETRY_CONNECT && OnEventGetFileMp3Fail != null)
            {
                indexTimeout = 1;
                OnEventGetFileMp3Fail(EventCallback.get_mp3_timeout);
                SendEventGetMp3Fail(songId, EventCallback.getMp3FileTimeOut);
                OnEventGetFileMp3Fail = null;
            }
            else if (OnEventGetFileMp3Fail != null)
            {
                // Retries go straight to the provider without re-arming the 10 second timeout,
                // which GetFileMp3Complete has already stopped.
                if (!string.IsNullOrEmpty(songId))
                {
                    interstitialProviders.GetFileMp3(GetFileMp3Complete, songId, indexTimeout);
                }
            }
        }

        // Get Midi file

        void GetFileMidiComplete(bool isSuccess, string data)
        {
            // Midi counterpart of GetFileMp3Complete: stop the request timeout, then download on
            // success or schedule a retry on failure.
            StopTimeOutGetFileMidiCoroutine();

            if (isSuccess)
            {
                GetFileMidiSuccess(data);
            }
            else
            {
                RetryGetFileMidiFail();
            }
        }

        void RetryGetFileMidiFail()
        {
            // Retries only while no final midi failure has been reported.
            if (OnEventGetFileMidiFail != null)
            {
                StopTimeOutRetryFileMidiCoroutine();
                StartTimeOutRetryFileMidiCoroutine();
            }
        }

        void GetFileMidiSuccess(string urlFile)
        {
            // Same flow as GetFileMp3Success, using the midi callbacks, the midi start time and
            // the midi events.
            StopTimeOutRetryFileMidiCoroutine();

            if (OnEventGetFileMidiSuccess != null)
            {
                // Progress is reported as 1 plus the current progress. Example: updates 0.2 then
                // 0.5 report 1.2 then 1.5.
                float progressBar = 1f;
                string urlFilePath = Utilities.GetLocalSongFilePath(urlFile);

                bool isFileExisted = Utilities.IsFileExist(Utilities.GetLocalFileName(urlFile));
                if (isFileExisted)
                {
                    urlFilePath = string.Format("file://{0}", urlFilePath);
                }
                else
                {
                    urlFilePath = urlFile;

                    SendEventStartDownloadMidiLink(songId, urlFile);
                    if (indexTimeout == 1)
                    {
                        SendEventDownloadContentMidiStart(songId);
                    }
                }

                DownloadFileUtil.Instance.OnDownloadFile(urlFilePath, delegate (ExtraInfoDownload resultCallback)
                {
                    if (resultCallback != null && string.IsNullOrEmpty(resultCallback.error))
                    {
                        TimeSpan ts = DateTime.Now.Subtract(timeBeginMidi);

                        if (!Utilities.IsFileExist(Utilities.GetLocalFileName(urlFile)))
                        {
                            // This finish event takes its song id from the shared field rather
                            // than a parameter.
                            SendEventDownloadContentMidiFinish((int)ts.TotalMilliseconds, indexTimeout);
                        }

                        string fileName = Utilities.GetLocalFileName(urlFile);
                        Utilities.SaveFile(resultCallback.bytes, fileName);
                        string urlFilePath2 = Utilities.GetLocalSongFilePath(fileName);

                        OnEventGetFileMidiSuccess(resultCallback, urlFilePath2);
                        SendEventGetMidiSuccess((int)ts.TotalMilliseconds, indexTimeout);

                        indexTimeout = 1;
                    }
                    else
                    {
                        GetFileMidiComplete(false, "Failed to download midi file. " + resultCallback?.error);
                    }
                }, delegate (float progress)
                {
                    if (OnEventPercentDownload != null)
                    {
                        // Zero or negative progress is not reported.
                        if (progress > 0)
                        {
                            OnEventPercentDownload(progressBar + progress);
                        }
                    }

                }, 5f);

            }
        }

        IEnumerator TimeOutGetFileMidi()
        {
            // Runs only if no midi result stops it within 10 seconds; both the caller and the
            // provider receive get_midi_timeout.
            yield return new WaitForSeconds(10f);

            if (OnEventGetFileMidiFail != null)
            {
                OnEventGetFileMidiFail(EventCallback.get_midi_timeout);
                SendEventGetMidiFail(songId, EventCallback.get_midi_timeout);
                OnEventGetFileMidiFail = null;
            }
        }

        IEnumerator TimeOutRetryFileMidi()
        {
            // Same count as the mp3 retry: after three provider calls without a result, the
            // failure is reported and the callback cleared.
            indexTimeout++;
            yield return new WaitForSeconds(1);
            if (indexTimeout > MAX_RETRY_CONNECT && OnEventGetFileMidiFail != null)
            {
                indexTimeout = 1;
                OnEventGetFileMidiFail(EventCallback.get_midi_timeout);
                SendEventGetMidiFail(songId, EventCallback.get_midi_timeout);
                OnEventGetFileMidiFail = null;
            }
            else if (OnEventGetFileMidiFail != null)
            {
                if (!string.IsNullOrEmpty(songId))
                {
                    interstitialProviders.GetFileMidi(GetFileMidiComplete, songId, indexTimeout);
                }
            }
        }

        // ------------------------- COMMOM ------------------------
        void EventConfigStart(string advertisingId)
        {
            // This and the methods below pass events through to the provider unchanged, except for
            // the song id checks.
            interstitialProviders.SendEventConfigStart(advertisingId);
        }

        void SendEventConfigFail(string reason)
        {
            interstitialProviders.SendEventConfigFail(reason);
        }

        void SendEventConfigSuccess(int response, int retryTime)
        {
            interstitialProviders.SendEventConfigSuccess(response, retryTime);
        }

        public void SendEventSongRequest(string songId)
        {
            // An empty song id or the id "0" is dropped without sending anything; the song events
            // below use the same check.
            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }
            interstitialProviders.SendEventSongRequest(songId);
        }

        public void SendEventSongStart(string songId, int level, string unlock)
        {
            OnTrace("EventSongStart");

            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }
            interstitialProviders.SendEventSongStart(songId, level, unlock);
        }

        public void SendEventSongEnd(string songId, int level, string unlock)
        {
            OnTrace("EventSongEnd");

            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }
            interstitialProviders.SendEventSongEnd(songId, level, unlock);
        }

        public void SendEventSongResult(string songId, int level, string unlock, int progress,
            int score, int playtime, int currency)
        {
            OnTrace("EventSongResult");

            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }
            interstitialProviders.SendEventSongResult(songId, level, unlock, progress, score, playtime, currency);
        }

        public void SendEventSongFail(string songId, int level, string unlock, int progress,
            int score, int playtime, int currency, string challenge, string obstacle)
        {
            OnTrace("EventSongFail");

            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }
            interstitialProviders.SendEventSongFail(songId, level, unlock, progress, score, playtime, currency, challenge, obstacle);
        }

        void SendEventGetMp3Start(string songId)
        {
            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }
            interstitialProviders.SendEventGetMp3Start(songId);
        }

        void SendEventDownloadContentMp3Start(string songId)
        {
            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }
            interstitialProviders.SendEventDownloadContentMp3Start(songId);
        }

        void SendEventGetMp3Success(int responseTime = 0, int retryTime = 0)
        {
            // Uses the shared songId field, the song of the latest request.
            interstitialProviders.SendEventGetMp3Success(songId, responseTime, retryTime);
        }

        void SendEventDownloadContentMp3Finish(string songId, int responseTime = 1, int retryTime = 1)
        {
            // The defaults of 1 apply only when callers leave out the timing values.
            interstitialProviders.SendEventDownloadContentMp3Finish(songId, responseTime, retryTime);
        }

        void SendEventStartDownloadMp3Link(string songId, string url)
        {
            interstitialProviders.SendEventStartDownloadMp3Link(songId, url);
        }

        void SendEventGetMp3Fail(string songID, string reason)
        {
            interstitialProviders.SendEventGetMp3Fail(songID, reason);
        }

        void SendEventGetMidiStart(string songId)
        {
            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }

            interstitialProviders.SendEventGetMidiStart(songId);
        }

        void SendEventDownloadContentMidiStart(string songId)
        {
            if (string.IsNullOrEmpty(songId) || string.Compare(songId, "0") == 0)
            {
                return;
            }
            interstitialProviders.SendEventDownloadContentMidiStart(songId);
        }

        void SendEventGetMidiSuccess(int responseTime = 1, int retryTime = 1)
        {
            interstitialProviders.SendEventGetMidiSuccess(songId, responseTime, retryTime);
        }

        void SendEventDownloadContentMidiFinish(int responseTime = 1, int retryTime = 1)
        {
            interstitialProviders.SendEventDownloadContentMidiFinish(songId, responseTime, retryTime);
        }

        void SendEventStartDownloadMidiLink(string songId, string url)
        {
            // Sent on each download attempt that goes to the remote URL.
            interstitialProviders.SendEventStartDownloadMidiLink(songId, url);
        }

        void SendEventGetMidiFail(string songId, string reason)
        {
            interstitialProviders.SendEventGetMidiFail(songId, reason);
        }

        public void setInHouseTestEventCallback(TestEvent callback)
        {
            // Passes the test callback straight through to the provider.
            interstitialProviders.setInHouseTestEventCallback(callback);
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // On regaining focus with an initialised provider, the config is requested again with
            // OnCompleteInit, so the caller's init callbacks may run again; no config timeout is
            // started for this request.
            if (hasFocus && interstitialProviders.IsInitReady())
            {
                Debug.Log("OnApplicationFocus");
                StartCoroutine(interstitialProviders.Initialize(OnCompleteInit, keyAcm, urlGetConfig));
            }
        }

        void OnApplicationQuit()
        {
            if (_db != null)
            {
                // The static database is closed only when the application quits, not when this
                // object is destroyed.
                _db.Close();
            }
        }

        #region Variable Coroutine
        // Method Stop, Start Coroutine Get Mp3

        void StartTimeOutGetFileMp3Coroutine()
        {
            // Stopping any earlier timer first keeps only one mp3 request timeout running.
            StopTimeOutGetFileMp3Coroutine();

            TimeOutGetFileMp3Coroutine = TimeOutGetFileMp3();
            StartCoroutine(TimeOutGetFileMp3Coroutine);
        }

        void StopTimeOutGetFileMp3Coroutine()
        {
            // StopCoroutine runs only for a live handle, and the field is then cleared so a later
            // Stop does nothing.
            if (TimeOutGetFileMp3Coroutine != null)
            {
                StopCoroutine(TimeOutGetFileMp3Coroutine);
            }
            TimeOutGetFileMp3Coroutine = null;
        }

        void StartTimeOutCheckMp3ReadyCoroutine()
        {
            // Each new check-ready run cancels the previous one, which would otherwise
            // re-initialise and request the file a second time.
            StopTimeOutCheckMp3ReadyCoroutine();

            TimeOutMp3CheckReadyCoroutine = TimeOutMp3CheckReady();
            StartCoroutine(TimeOutMp3CheckReadyCoroutine);
        }

        void StopTimeOutCheckMp3ReadyCoroutine()
        {
            if (TimeOutMp3CheckReadyCoroutine != null)
            {
                StopCoroutine(TimeOutMp3CheckReadyCoroutine);
            }
            TimeOutMp3CheckReadyCoroutine = null;
        }

        // Method Stop, Start Coroutine Get Midi

        void StartTimeOutCheckMidiReadyCoroutine()
        {
            // Same replace-and-restart pattern for the midi check-ready coroutine.
            StopTimeOutCheckMidiReadyCoroutine();

            TimeOutMidiCheckReadyCoroutine = TimeOutMidiCheckReady();
            StartCoroutine(TimeOutMidiCheckReadyCoroutine);
        }

        void StopTimeOutCheckMidiReadyCoroutine()
        {
            if (TimeOutMidiCheckReadyCoroutine != null)
            {
                StopCoroutine(TimeOutMidiCheckReadyCoroutine);
            }
            TimeOutMidiCheckReadyCoroutine = null;
        }

        void StartTimeOutGetFileMidiCoroutine()
        {
            // One midi request timeout at a time; GetFileMidiComplete stops it.
            StopTimeOutGetFileMidiCoroutine();

            TimeOutGetFileMidiCoroutine = TimeOutGetFileMidi();
            StartCoroutine(TimeOutGetFileMidiCoroutine);
        }

        void StopTimeOutGetFileMidiCoroutine()
        {
            if (TimeOutGetFileMidiCoroutine != null)
            {
                StopCoroutine(TimeOutGetFileMidiCoroutine);
            }
            TimeOutGetFileMidiCoroutine = null;
        }

        // Method Stop, Start Coroutine Get Mp3 + Midi

        void StartTimeOutRetryFileMp3Coroutine()
        {
            // Restarting creates a fresh retry enumerator, so each failure schedules exactly one
            // new attempt.
            StopTimeOutRetryFileMp3Coroutine();

            TimeOutRetryFileMp3Coroutine = TimeOutRetryFileMp3();
            StartCoroutine(TimeOutRetryFileMp3Coroutine);
        }

        void StopTimeOutRetryFileMp3Coroutine()
        {
            if (TimeOutRetryFileMp3Coroutine != null)
            {
                StopCoroutine(TimeOutRetryFileMp3Coroutine);
            }
            TimeOutRetryFileMp3Coroutine = null;
        }

        void StartTimeOutRetryFileMidiCoroutine()
        {
            // Same restart for midi retries; GetFileMidiSuccess stops it once a result arrives.
            StopTimeOutRetryFileMidiCoroutine();

            TimeOutRetryFileMidiCoroutine = TimeOutRetryFileMidi();
            StartCoroutine(TimeOutRetryFileMidiCoroutine);
        }

        void StopTimeOutRetryFileMidiCoroutine()
        {
            if (TimeOutRetryFileMidiCoroutine != null)
            {
                StopCoroutine(TimeOutRetryFileMidiCoroutine);
            }
            TimeOutRetryFileMidiCoroutine = null;
        }

        // Method Stop, Start Coroutine GET_CONFIG 

        void StartTimeOutGetFileConfigCoroutine()
        {
            // Restarting resets the full 15 second config wait on every Initialize call and every
            // check-ready re-initialisation.
            StopTimeOutGetFileConfigCoroutine();

            TimeOutGetFileConfigCoroutine = TimeOutGetFileConfig();
            StartCoroutine(TimeOutGetFileConfigCoroutine);
        }

        void StopTimeOutGetFileConfigCoroutine()
        {
            if (TimeOutGetFileConfigCoroutine != null)
            {
                StopCoroutine(TimeOutGetFileConfigCoroutine);
            }
            TimeOutGetFileConfigCoroutine = null;
        }
        #endregion
    }
}
