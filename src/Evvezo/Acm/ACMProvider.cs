/*
 * Implements the provider for the in-house content service on Unity coroutines and callbacks.
 * Initialize must run first. It waits for the advertising id, reports a config-start event,
 * downloads and parses the config, and stores it through Share, after which the song lookups in
 * GetFile and ContentIds can find data. Every SendEvent method builds a typed record holding its
 * event name and a DataRequest of app and device fields, then hands it to Send. Send serialises
 * the record to JSON, shows it to an optional test callback and reports it through
 * DownloadFileUtil's coroutine. The flags initReady and gettingConfig let callers poll
 * Initialize's progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Evvezo.ACM
{
    /// <summary>
    /// The content SDK's provider. Loads the config from the config server, resolves a song's mp3 and
    /// MIDI links from it, and posts each event as a JSON record to the config's url_api; a post that
    /// fails is queued in ACMSDK for the next resend pass.
    /// </summary>
    public class ACMProvider : IProvider
    {
        /// <summary>
        /// Set only after a config has parsed and been stored, and never set back to false here, so
        /// a later failed Initialize leaves it true.
        /// </summary>
        private bool initReady;
        private bool gettingConfig;
        /// <summary>
        /// Empty until the platform answers. It is fetched once per provider, then reused by
        /// Initialize and stamped into every DataRequest, so an event sent before that answer
        /// carries an empty id.
        /// </summary>
        private string advertisingId = string.Empty;
        /// <summary>
        /// Optional hook set by setInHouseTestEventCallback. Send gives it each event name and JSON
        /// before posting.
        /// </summary>
        private TestEvent testEventCallback;

        /// <summary>
        /// Calls back (config, "") once the config is stored, or (null, reason) when the request fails
        /// or the body doesn't parse.
        /// </summary>
        public override IEnumerator Initialize(Action<InitConfig, string> onInitComplete, string keyAcm, string urlGetConfig)
        {
            gettingConfig = true;
            // The id is requested only while none is stored, so a second Initialize after a
            // successful lookup skips the wait.
            if (string.IsNullOrEmpty(advertisingId))
            {
                bool answered = false;
                Application.RequestAdvertisingIdentifierAsync((advertising, trackingEnabled, error) =>
                {
                    // A null id from the platform is stored as empty, so the check above asks
                    // again on the next Initialize.
                    advertisingId = advertising ?? string.Empty;
                    answered = true;
                });
                // Yields one frame at a time until the callback has set answered, so the config
                // request and its start event always go out after the id is in place.
                while (!answered)
                {
                    yield return null;
                }
            }

            SendEventConfigStart(advertisingId);
            // Local clock time taken before the request. The success event reports the elapsed
            // milliseconds, so a reply 0.25 s later gives 250.
            DateTime timeBegin = DateTime.Now;
            UnityWebRequest request = UnityWebRequest.Get(urlGetConfig);
            yield return request.SendWebRequest();
            gettingConfig = false;

            InitConfig config = null;
            // Any request error keeps request_timeout as the reason. Only once a body has arrived
            // is the reason narrowed to parse_config_failed, so an HTTP error of any kind is
            // reported with the timeout reason.
            string reason = EventCallback.request_timeout;
            if (string.IsNullOrEmpty(request.error))
            {
                reason = EventCallback.parse_config_failed;
                try
                {
                    // Any exception while parsing is swallowed and leaves config null, which the
                    // check below turns into the failure callback.
                    config = JsonUtility.FromJson<InitConfig>(request.downloadHandler.text);
                }
                catch (Exception)
                {
                    config = null;
                }
            }

            // A request error and a parse failure both end here with the reason chosen above.
            // initReady is left as it was and nothing is stored in Share.
            if (config == null)
            {
                Debug.Log("ACM | get config failed: " + request.error);
                onInitComplete(null, reason);
                yield break;
            }

            // The config is stored in Share before initReady is set and before the callback runs,
            // so lookups through Share already see it when the caller resumes.
            Share.SetInHouseAcmInitConfig(config);
            initReady = true;
            // The retry count is always 0 here because Initialize makes a single attempt.
            SendEventConfigSuccess((int)DateTime.Now.Subtract(timeBegin).TotalMilliseconds, 0);
            onInitComplete(config, string.Empty);
        }

        public override bool IsGettingConfig()
        {
            return gettingConfig;
        }

        public override bool IsInitReady()
        {
            return initReady;
        }

        public override void GetFileMp3(Action<bool, string> onGetFileMp3Complete, string songID, int retryTime)
        {
            GetFile(onGetFileMp3Complete, songID, "mp3", EventCallback.mp3SongidNull, EventCallback.mp3UrlIsEmpty);
        }

        public override void GetFileMidi(Action<bool, string> onGetFileMidiComplete, string songID, int retryTime)
        {
            GetFile(onGetFileMidiComplete, songID, "midi", EventCallback.midiSongIdNull, EventCallback.midiUrlIsEmpty);
        }

        /// <summary>
        /// Calls back (true, link) with the song's content_link of that file_type, else (false, reason).
        /// </summary>
        private void GetFile(Action<bool, string> onComplete, string songID, string fileType, string songIdNull, string urlIsEmpty)
        {
            // songIdNull and urlIsEmpty are the caller's file-specific reasons, so mp3 and MIDI
            // report distinct failures. A song missing from the config gives the shared
            // SongDataEmpty instead.
            if (string.IsNullOrEmpty(songID))
            {
                onComplete(false, songIdNull);
                return;
            }

            CrossElement song = Share.GetCrossElementSong(songID);
            if (song == null)
            {
                onComplete(false, EventCallback.SongDataEmpty);
                return;
            }

            // Find returns the first element whose file_type equals fileType exactly, case
            // included, so with duplicates the first one wins. With no match it returns null,
            // which the check below reports as urlIsEmpty.
            ContentElement content = song.content_link.Find(element => element.file_type == fileType);
            if (content == null || string.IsNullOrEmpty(content.content_link))
            {
                onComplete(false, urlIsEmpty);
                return;
            }
            onComplete(true, content.content_link);
        }

        public override void SendEventConfigStart(string advertisingId)
        {
            Send(new DataGetConfigStartRequest { event_name = EventCallback.get_config_start, dataRequest = NewDataRequest() });
        }

        public override void SendEventConfigFail(string reason)
        {
            Send(new DataGetConfigFailRequest { event_name = EventCallback.get_config_fail, reason = reason, dataRequest = NewDataRequest() });
        }

        public override void SendEventConfigSuccess(int response, int retryTime)
        {
            Send(new DataGetConfigSuccessRequest { event_name = EventCallback.get_config_success, response_time = response, retry_time = retryTime, dataRequest = NewDataRequest() });
        }

        public override void SendEventSongRequest(string songID)
        {
            Send(new DataSongRequest { event_name = EventCallback.song_request, song_id = songID, dataRequest = NewDataRequest() });
        }

        public override void SendEventSongStart(string songID, int level, string unlock)
        {
            Send(new DataSongStartRequest { event_name = EventCallback.song_start, song_id = songID, level = level, unlock = unlock, content_id = ContentIds(songID), dataRequest = NewDataRequest() });
        }

        public override void SendEventSongEnd(string songID, int level, string unlock)
        {
            Send(new DataSongEndRequest { event_name = EventCallback.song_end, song_id = songID, level = level, unlock = unlock, content_id = ContentIds(songID), dataRequest = NewDataRequest() });
        }

        public override void SendEventSongResult(string songID, int level, string unlock, int progress, int score, int playtime, int currency)
        {
            Send(new DataSongResultRequest
            {
                event_name = EventCallback.song_result, song_id = songID, level = level, unlock = unlock, progress = progress,
                score = score, playtime = playtime, currency = currency, content_id = ContentIds(songID), dataRequest = NewDataRequest()
            });
        }

        public override void SendEventSongFail(string songID, int level, string unlock, int progress, int score, int playtime, int currency, string challenge, string obstacle)
        {
            Send(new DataSongFailRequest
            {
                event_name = EventCallback.song_fail, song_id = songID, level = level, unlock = unlock, progress = progress, score = score,
                playtime = playtime, currency = currency, challenge = challenge, obstacle = obstacle, content_id = ContentIds(songID),
                dataRequest = NewDataRequest()
            });
        }

        public override void SendEventGetMp3Start(string songID)
        {
            Send(new DataGetMp3StartRequest { event_name = EventCallback.get_mp3_start, song_id = songID, dataRequest = NewDataRequest() });
        }

        public override void SendEventStartDownloadMp3Link(string songID, string url)
        {
            // The download url travels in the record's source_type field.
            Send(new DataStartDownloadLink { event_name = EventCallback.start_download_mp3_link, song_id = songID, source_type = url, dataRequest = NewDataRequest() });
        }

        public override void SendEventDownloadContentMp3Start(string songID)
        {
            Send(new DataDownloadContentStart { event_name = EventCallback.download_content_mp3_start, song_id = songID, dataRequest = NewDataRequest() });
        }

        public override void SendEventGetMp3Fail(string songID, string reason)
        {
            Send(new DataGetMp3FailRequest { event_name = EventCallback.get_mp3_fail, song_id = songID, reason = reason, dataRequest = NewDataRequest() });
        }

        public override void SendEventGetMp3Success(string songID, int responseTime, int retryTime)
        {
            Send(new DataGetMp3SuccessRequest { event_name = EventCallback.get_mp3_success, song_id = songID, response_time = responseTime, retry_time = retryTime, dataRequest = NewDataRequest() });
        }

        public override void SendEventDownloadContentMp3Finish(string songID, int responseTime, int retryTime)
        {
            Send(new DataDownloadContentFinish { event_name = EventCallback.download_content_mp3_finish, song_id = songID, response_time = responseTime, retry_time = retryTime, dataRequest = NewDataRequest() });
        }

        public override void SendEventGetMidiStart(string songID)
        {
            Send(new DataGetMidiStartRequest { event_name = EventCallback.get_midi_start, song_id = songID, dataRequest = NewDataRequest() });
        }

        public override void SendEventStartDownloadMidiLink(string songID, string url)
        {
            Send(new DataStartDownloadLink { event_name = EventCallback.start_download_midi_link, song_id = songID, source_type = url, dataRequest = NewDataRequest() });
        }

        public override void SendEventDownloadContentMidiStart(string songID)
        {
            Send(new DataDownloadContentStart { event_name = EventCallback.download_content_midi_start, song_id = songID, dataRequest = NewDataRequest() });
        }

        public override void SendEventGetMidiFail(string songID, string reason)
        {
            Send(new DataGetMidiFailRequest { event_name = EventCallback.get_midi_fail, song_id = songID, reason = reason, dataRequest = NewDataRequest() });
        }

        public override void SendEventGetMidiSuccess(string songID, int responseTime, int retryTime)
        {
            Send(new DataGetMidiSuccessRequest { event_name = EventCallback.get_midi_success, song_id = songID, response_time = responseTime, retry_time = retryTime, dataRequest = NewDataRequest() });
        }

        public override void SendEventDownloadContentMidiFinish(string songID, int responseTime, int retryTime)
        {
            Send(new DataDownloadContentFinish { event_name = EventCallback.download_content_midi_finish, song_id = songID, response_time = responseTime, retry_time = retryTime, dataRequest = NewDataRequest() });
        }

        public override void setInHouseTestEventCallback(TestEvent callback)
        {
            testEventCallback = callback;
        }

        /// <summary>
        /// Built fresh for every event, so device_ts is the send time in whole Unix seconds (UTC),
        /// and the advertising id is whatever is stored at that moment.
        /// </summary>
        private DataRequest NewDataRequest()
        {
            EventData eventData = EventData.Instance;
            return new DataRequest
            {
                version_apk = eventData.GetVersionApk(),
                version_sdk = eventData.GetVersionSdk(),
                product_id = eventData.GetBundleId(),
                product_name = eventData.GetProductName(),
                platform = eventData.GetPlatform(),
                device_language = eventData.GetDeviceLanguage(),
                device_ip = eventData.GetDeviceIp(),
                device_info = eventData.GetDeviceInfo(),
                device_advertising_id = advertisingId,
                device_ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
        }

        /// <summary>
        /// Lists the ids of all the song's content elements, not only its mp3 or MIDI one. A song
        /// unknown to Share gives an empty list rather than null, so the record still serialises.
        /// </summary>
        private static List<string> ContentIds(string songID)
        {
            CrossElement song = Share.GetCrossElementSong(songID);
            return song == null ? new List<string>() : song.content_link.ConvertAll(element => element.id);
        }

        /// <summary>
        /// Hands the record to the test-event callback, then posts it; a failed post is queued.
        /// </summary>
        private void Send(object record)
        {
            string json = JsonUtility.ToJson(record);
            // Reflection reads event_name as a public field, so every record passed here must
            // declare one. A record without it fails with a null reference before anything is sent
            // or queued.
            string eventName = (string)record.GetType().GetField("event_name").GetValue(record);
            // The test callback sees the event before the post starts, whatever the post's
            // outcome.
            if (testEventCallback != null)
            {
                testEventCallback(eventName, json);
            }

            DownloadFileUtil downloader = DownloadFileUtil.Instance;
            // The report runs as a coroutine on the DownloadFileUtil singleton, so Send returns at
            // once and the outcome arrives later through the delegate.
            downloader.StartCoroutine(downloader.OnReportToServerRoutine(Share.GetUrlApi(), json, delegate (UnityWebRequest request)
            {
                // Only a null request counts as a failure. The same JSON string is queued for
                // ACMSDK's resend pass, so a resent event repeats its original device_ts.
                if (request == null)
                {
                    ACMSDK.Instance.addRetryRequestEvent(json);
                }
            }));
        }
    }
}
