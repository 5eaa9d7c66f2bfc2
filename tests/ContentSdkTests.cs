/*
 * Drives the game's ACMSDK, started as a scene object, through config loading, file downloads,
 * failures, its retry queue of reports and its song events. Each test starts from a config for key
 * K that lists songs s1 and s2 with mp3 and midi links, and from those files, all written under
 * Root. The SDK's reports are seen two ways: their names arrive through the in-house test callback
 * into sent, and their bodies appear as lines of events.jsonl under Root. StartProcess acts as a
 * restart of the program, so what survives it is what the SDK keeps on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using Evvezo.ACM;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// ACMSDK against the content server replacement, reached through the proxy as the code's own
    /// hosts.
    /// </summary>
    public class ContentSdkTests : ContentServerTest
    {
        /// <summary>
        /// The bytes served for every song; the download test compares the saved files with them
        /// byte for byte.
        /// </summary>
        private static readonly byte[] Mp3 = { 0xFF, 0xFB, 0x90, 0x64, 1, 2, 3 };
        private static readonly byte[] Midi = { 0x4D, 0x54, 0x68, 0x64, 9, 9 };
        /// <summary>
        /// Report names from the in-house test callback, in the order they were sent.
        /// </summary>
        private readonly List<string> sent = new List<string>();
        private ACMSDK sdk;

        public ContentSdkTests()
        {
            // The config lives in a folder named after key K, the only key given one; the
            // unknown-key test relies on there being no other.
            var config = Path.Combine(Root, "ACS", "Config", "v2", "K");
            Directory.CreateDirectory(config);
            Directory.CreateDirectory(Path.Combine(Root, "acm"));
            File.WriteAllText(Path.Combine(config, "ACM_Config.json"),
                "{\"bundle_id\":\"com.example.musicgame\",\"url_api\":\"http://content-storage.example/initEvent\",\"data\":[" +
                Song("s1") + "," + Song("s2") + "]}");
            foreach (var song in new[] { "s1", "s2" })
            {
                // Saved under Root/acm to match the /acm/<id>.mp3 and .mid paths of the links.
                File.WriteAllBytes(Path.Combine(Root, "acm", song + ".mp3"), Mp3);
                File.WriteAllBytes(Path.Combine(Root, "acm", song + ".mid"), Midi);
            }
            // Started last, so the files and the config already exist when the SDK first runs.
            StartProcess();
        }

        private static string Song(string id)
        {
            // Each song's mp3 gets content id <id>a and its midi gets <id>b, for example s1a and
            // s1b; the resent song_start report is later recognized by these ids.
            return "{\"song_id\":\"" + id + "\",\"content_link\":[" +
                "{\"file_type\":\"mp3\",\"content_link\":\"http://content-storage.example/acm/" + id + ".mp3\",\"id\":\"" + id + "a\"}," +
                "{\"file_type\":\"midi\",\"content_link\":\"http://content-storage.example/acm/" + id + ".mid\",\"id\":\"" + id + "b\"}]}";
        }

        /// <summary>
        /// A new run of the program: the static state is gone, and the scene's ACMSDK starts.
        /// </summary>
        private void StartProcess()
        {
            // Quit comes first. Then the private statics _db and requestRepo and the two Share
            // caches are cleared, so the next SDK builds them again as a new process would, from
            // what is on disk.
            EngineHost.Quit();
            foreach (var name in new[] { "_db", "requestRepo" })
            {
                typeof(ACMSDK).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            Share.InitConfig = null;
            Share.crossElementCache = null;
            sdk = EngineHost.AddSceneObject<ACMSDK>("ACMSDK");
            // Registered before the first frame, so reports made while the SDK starts up already
            // reach sent.
            sdk.setInHouseTestEventCallback((name, json) => sent.Add(name));
            EngineHost.Frame();
        }

        private string Initialize(string key)
        {
            string result = null;
            // result becomes "fail <reason>", or "ok" followed by the song ids joined by commas,
            // for example "ok s1,s2". It stays null if neither callback runs within the 20
            // seconds.
            sdk.Initialize(key, reason => result = "fail " + reason, config => result = "ok " + string.Join(",", config.data.Select(s => s.song_id)));
            EngineHost.RunUntil(() => result != null, 20f);
            return result;
        }

        private string[] Events()
        {
            var file = Path.Combine(Root, "events.jsonl");
            // No file yet means no report has arrived, which gives an empty array.
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        [Fact]
        public void InitializeLoadsTheConfigReportsItAndLoadsAgainOnFocus()
        {
            Assert.Equal("ok s1,s2", Initialize("K"));
            Assert.True(sdk.IsAdsProviderInitialized("ACM"));
            Assert.Contains(sdk.GetRandomSong(), new[] { "s1", "s2" });
            Assert.True(EngineHost.RunUntil(() => Events().Any(e => e.Contains("\"get_config_success\"")), 5f));
            // Exactly these two names so far, in this order.
            Assert.Equal(new[] { "get_config_start", "get_config_success" }, sent);

            // Regaining focus loads the config again, so sent grows to four with the same pair
            // repeated.
            EngineHost.SendFocus(true);
            EngineHost.RunUntil(() => sent.Count == 4, 5f);
            Assert.Equal(new[] { "get_config_start", "get_config_success" }, sent.Skip(2));

            // no key: the cached config, through the caller's callbacks
            Assert.Equal("ok s1,s2", Initialize(string.Empty));
        }

        [Fact]
        public void GetFileSavesTheFilesUnderPersistentDataAndThenReadsTheCache()
        {
            Initialize("K");
            var answers = new List<string>();
            sdk.GetFileMp3("s1", reason => answers.Add(reason), (info, path) => answers.Add(info.url + " " + path));
            EngineHost.RunUntil(() => answers.Count == 1, 10f);
            sdk.GetFileMidi("s1", reason => answers.Add(reason), (info, path) => answers.Add(info.url + " " + path));
            EngineHost.RunUntil(() => answers.Count == 2, 10f);
            sdk.GetFileMp3("s1", reason => answers.Add(reason), (info, path) => answers.Add(info.url + " " + path));
            EngineHost.RunUntil(() => answers.Count == 3, 10f);

            // Downloads are saved under DataPath by song id and extension.
            var mp3 = Path.Combine(DataPath, "s1.mp3");
            var midi = Path.Combine(DataPath, "s1.mid");
            Assert.Equal(new[]
            {
                "http://content-storage.example/acm/s1.mp3 " + mp3,
                "http://content-storage.example/acm/s1.mid " + midi,
                "file://" + mp3 + " " + mp3
            }, answers);
            Assert.Equal(Mp3, File.ReadAllBytes(mp3));
            Assert.Equal(Midi, File.ReadAllBytes(midi));
            Assert.Equal(1, sent.Count(e => e == "download_content_mp3_finish"));
        }

        [Fact]
        public void AnUnknownSongFailsWithTheTimeoutAfterThreeAttempts()
        {
            Initialize("K");
            // waited is measured in Time.time, the scaled game clock, so the range check is in
            // game seconds.
            Time.timeScale = 5f;
            var answers = new List<string>();
            var waited = new List<float>();
            float begin = Time.time;
            sdk.GetFileMp3("nope", reason => { answers.Add(reason); waited.Add(Time.time - begin); }, (info, path) => answers.Add(path));
            EngineHost.RunUntil(() => answers.Count == 1, 5f);
            // Reset so the midi wait is measured from its own request.
            begin = Time.time;
            sdk.GetFileMidi("nope", reason => { answers.Add(reason); waited.Add(Time.time - begin); }, (info, path) => answers.Add(path));
            EngineHost.RunUntil(() => answers.Count == 2, 5f);
            // Half a second more, so that a late extra fail report would be counted below; three
            // failed attempts must give just one fail report for each file.
            EngineHost.Run(0.5f);

            Assert.Equal(new[] { EventCallback.get_mp3_timeout, EventCallback.get_midi_timeout }, answers);
            // one second between attempts: the third failure, three seconds in, gives up
            Assert.All(waited, seconds => Assert.InRange(seconds, 3f, 4.5f));
            Assert.Equal(1, sent.Count(e => e == "get_mp3_fail"));
            Assert.Equal(1, sent.Count(e => e == "get_midi_fail"));
        }

        [Fact]
        public void AnUnknownKeyFailsWithParseConfigFailed()
        {
            // No config folder exists for this key.
            Assert.Equal("fail " + EventCallback.parse_config_failed, Initialize("unknown"));
            Assert.False(sdk.IsAdsProviderInitialized("ACM"));
            Assert.Contains("get_config_fail", sent);
        }

        [Fact]
        public void AConfigServerThatDoesNotAnswerTimesOut()
        {
            // The listener is started but never accepted from, so a connection is made yet nothing
            // is read or answered. As the process-wide default proxy, it takes the requests of
            // every HttpClient that uses the default proxy.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
            try
            {
                // The expected reason is request_config_timeout, not a connection failure, because
                // the proxy takes the connection and then stays silent.
                Time.timeScale = 30f;
                Assert.Equal("fail " + EventCallback.request_config_timeout, Initialize("K"));
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void ReportsQueuedWhileTheServerIsDownAreResentByTheNextPass()
        {
            Initialize("K");
            // With the server down, the song_start report cannot be delivered; a second later it
            // is still missing from events.jsonl.
            StopServer();
            sdk.SendEventSongStart("s1", 3, "free");
            EngineHost.Run(1f);
            Assert.DoesNotContain(Events(), e => e.Contains("\"song_start\""));

            StartServer();
            Time.timeScale = 60f;
            // Once the server is back, a later pass delivers the report, recognized by s1's
            // content ids s1a and s1b.
            Assert.True(EngineHost.RunUntil(() => Events().Any(e => e.Contains("\"song_start\"") && e.Contains("[\"s1a\",\"s1b\"]")), 5f));
        }

        [Fact]
        public void TheQueueKeepsTheNewestFiftyAcrossARestartAndAPassResendsThemInOrder()
        {
            // 51 reports are queued before the restart, one more than the fifty the queue keeps.
            for (int i = 0; i < 51; i++)
            {
                sdk.addRetryRequestEvent("{\"n\":" + i + "}");
            }
            StartProcess();
            Initialize("K");
            Time.timeScale = 60f;
            Func<string[]> numbered = () => Events().Where(e => e.StartsWith("{\"n\"")).ToArray();
            // 49 numbered reports arrive, because of the fifty kept one slot went to the queued
            // get_config_start. Range(2, 49) below is 2 through 50, in queue order.
            EngineHost.RunUntil(() => numbered().Length >= 49, 10f);
            // 0 was dropped for the 51st; on the restart, get_config_start (sent before there is a
            // config, to the default https address) failed and was queued too, dropping 1
            Assert.Equal(Enumerable.Range(2, 49).Select(i => "{\"n\":" + i + "}"), numbered());

            // A second restart resends none of them: the count stays at 49, so delivered reports
            // have left the queue.
            StartProcess();
            Initialize("K");
            Time.timeScale = 60f;
            EngineHost.Run(1f);
            Assert.Equal(49, numbered().Length);
        }

        [Fact]
        public void SongEventsWithAnEmptyOrZeroIdAreNotReported()
        {
            Initialize("K");
            // Drops the reports of Initialize, so only song events count.
            sent.Clear();
            // Both "0" and the empty string must be skipped by all five song event methods.
            foreach (var id in new[] { "0", string.Empty })
            {
                sdk.SendEventSongRequest(id);
                sdk.SendEventSongStart(id, 1, "free");
                sdk.SendEventSongEnd(id, 1, "free");
                sdk.SendEventSongResult(id, 1, "free", 100, 10, 60, 5);
                sdk.SendEventSongFail(id, 1, "free", 50, 10, 30, 5, "c", "o");
            }
            Assert.Empty(sent);
            sdk.SendEventSongResult("s2", 1, "free", 100, 10, 60, 5);
            // sent is checked with no frame played, so the name reaches the callback within the
            // call itself.
            Assert.Equal(new[] { "song_result" }, sent);
        }
    }
}
