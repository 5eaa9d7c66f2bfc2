/*
 * Tests InHouseAcmHelper against an SDK replacement that reads song files from the folder named by
 * ACM_CONTENT_DIR, reports each call it receives as a console line starting with "[ACMManager] ",
 * and sends its answers back through LogEvent. The constructor creates the content folder, adds
 * the helper as a scene object and runs one frame so the helper can wake. Only after that does it
 * redirect the console, so SdkCalls sees only calls made by the tests. Most tests call Initialize
 * first, because that call waits until the SDK's init answer has come back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvezo.Acm;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// InHouseAcmHelper on its scene object, answered by the Android SDK replacement.
    /// </summary>
    public class InHouseHelperTests : EngineTest
    {
        private readonly string content;
        private readonly InHouseAcmHelper helper;
        /// <summary>
        /// Receives every console line written after the constructor ends, and SdkCalls filters
        /// those lines.
        /// </summary>
        private readonly StringWriter console = new StringWriter();
        /// <summary>
        /// Saved before the redirect so Dispose can restore the console for the tests that run
        /// after this one.
        /// </summary>
        private readonly TextWriter previousConsole = Console.Out;

        public InHouseHelperTests()
        {
            content = Path.Combine(DataPath, "content");
            Directory.CreateDirectory(content);
            File.WriteAllText(Path.Combine(content, "s1.mp3"), "mp3");
            File.WriteAllText(Path.Combine(content, "s1.mid"), "midi");
            Environment.SetEnvironmentVariable("ACM_CONTENT_DIR", content);
            helper = Scenes.AddInHouseAcmHelper();
            // Running this frame before the console is redirected keeps the helper's start-up
            // output out of the captured lines.
            EngineHost.Frame();
            Console.SetOut(console);
        }

        public override void Dispose()
        {
            Console.SetOut(previousConsole);
            Environment.SetEnvironmentVariable("ACM_CONTENT_DIR", null);
            base.Dispose();
        }

        /// <summary>
        /// Calls Initialize through the static Instance rather than the field, and counts the
        /// callbacks. The check fails unless exactly one callback arrives within 5 seconds. When
        /// onInit is given, it receives "init " followed by the text the SDK returned.
        /// </summary>
        private void Initialize(Action<string> onInit = null)
        {
            int calls = 0;
            InHouseAcmHelper.Instance.Initialize((config, text) =>
            {
                calls++;
                onInit?.Invoke("init " + text);
            });
            Assert.True(EngineHost.RunUntil(() => calls == 1, 5f));
        }

        private string[] SdkCalls(string method)
        {
            // Trim removes a trailing carriage return or other whitespace, so the lines can be
            // compared with exact strings.
            return console.ToString().Split('\n').Where(l => l.StartsWith("[ACMManager] " + method)).Select(l => l.Trim()).ToArray();
        }

        [Fact]
        public void InitializeReachesTheInitCallbackThroughTheSdk()
        {
            Assert.Same(helper, InHouseAcmHelper.Instance);
            Assert.False(helper.IsAdsProviderInitialized(InHouseAcm.NAME));
            Initialize();
            Assert.True(helper.IsAdsProviderInitialized("ACM"));
            Assert.IsType<InHouseAcm>(helper.GetAdsProvider("ACM"));
            Assert.Null(helper.GetAdsProvider("other"));
            // Initialize must make exactly one activeUnity call, and that call carries the
            // helper's ads id.
            Assert.Equal(new[] { "[ACMManager] activeUnity(" + helper.GetAdsId() + ";MusicGame;;)" }, SdkCalls("activeUnity"));
            // Reading Instance twice must return the same object.
            Assert.Same(InHouseEventCallback.Instance, InHouseEventCallback.Instance);
        }

        [Fact]
        public void AnInstanceReadBeforeTheSceneObjectWakesIsAWorkingHelper()
        {
            // After Quit there is no helper scene object, so Initialize here runs on whatever
            // Instance returns before any object has woken.
            EngineHost.Quit();
            Initialize();
            Scenes.AddInHouseAcmHelper();
            EngineHost.Frame();
            // The initialized state must still hold after the scene object is added later and has
            // woken.
            Assert.True(InHouseAcmHelper.Instance.IsAdsProviderInitialized("ACM"));
        }

        [Fact]
        public void GetFileCallsBackWithTheFilesPaths()
        {
            Initialize();
            var answers = new List<string>();
            helper.GetFileMp3("s1", "Song One", () => answers.Add("fail"), path => answers.Add(path));
            // The MIDI request is made only after the MP3 answer has arrived, so the order of
            // answers is fixed: MP3 path first, then MIDI path.
            EngineHost.RunUntil(() => answers.Count == 1, 5f);
            helper.GetFileMidi("s1", () => answers.Add("fail"), path => answers.Add(path));
            EngineHost.RunUntil(() => answers.Count == 2, 5f);
            Assert.Equal(new[] { Path.Combine(content, "s1.mp3"), Path.Combine(content, "s1.mid") }, answers);
        }

        [Fact]
        public void AMissingFileIsAskedForEveryTwoSecondsThenFailsOnce()
        {
            Initialize();
            // Speeds up game time five times, so the retries two seconds apart finish within the
            // RunUntil limit.
            Time.timeScale = 5f;
            int fails = 0;
            float failedAt = 0;
            float begin = Time.time;
            helper.GetFileMidi("nope", () => { fails++; failedAt = Time.time - begin; }, path => { });
            EngineHost.RunUntil(() => fails > 0, 10f);
            // Keeps running after the first failure to show that the fail callback is not called a
            // second time.
            EngineHost.Run(0.5f);

            Assert.Equal(1, fails);
            // the first request, then MAX_RETRY_CONNECT (5) more, two seconds apart
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }.Select(i => "[ACMManager] getFileMidi(nope, " + i + ")"), SdkCalls("getFileMidi"));
            // failedAt is measured in Time.time, which is scaled game time, so the two-second gaps
            // are counted in game seconds.
            Assert.InRange(failedAt, 12f, 18f);
        }

        [Fact]
        public void EachSongEventReachesTheSdkWithItsArgumentsInOrder()
        {
            Initialize();
            helper.EventSongRequest("Song One", "s1");
            helper.EventSongStart("Song One", "s1", 2, "free");
            helper.EventSongEnd("Song One", "s1", 2, "free");
            helper.EventSongResult("Song One", "s1", 2, "free", 80, 1200, 95, 7);
            helper.EventSongFail("Song One", "s1", 2, "free", 40, 600, 50, 3, "speed", "wall");
            Assert.Equal(new[]
            {
                "[ACMManager] eventSongRequest(Song One, s1)",
                "[ACMManager] eventSongStart(Song One, s1, 2, free)",
                "[ACMManager] eventSongEnd(Song One, s1, 2, free)",
                "[ACMManager] eventSongResult(Song One, s1, 2, free, 80, 1200, 95, 7)",
                "[ACMManager] eventSongFail(Song One, s1, 2, free, 40, 600, 50, 3, speed, wall)"
            }, SdkCalls("eventSong"));
        }

        [Fact]
        public void LogEventDispatchesByNameAndAcceptMp3TakesOnlyTheExtension()
        {
            var answers = new List<string>();
            // The init callback sends its text into answers, which makes it visible to the
            // LogEvent checks below. Clear then removes the answer from the Initialize call
            // itself.
            Initialize(answers.Add);
            answers.Clear();
            // These requests stay pending, and the LogEvent lines below answer them.
            helper.GetFileMp3("s1", "Song One", () => answers.Add("fail"), path => answers.Add("mp3 " + path));
            helper.GetFileMidi("s1", () => answers.Add("fail"), path => answers.Add("midi " + path));

            // song_start carries no answer, so nothing is added to answers.
            helper.LogEvent("song_start^s1");
            // Events are split on '^' and only the second field is passed on, so "^extra" is
            // dropped. Answers follow the order of the log lines, not the order of the requests:
            // MIDI is answered before MP3.
            helper.LogEvent("midi_success^/data/a.mid^extra");
            helper.LogEvent("mp3_success^/data/a.mp3");
            // The init callback gets an empty text here, so the path /data does not reach it.
            helper.LogEvent("init_success^/data");
            Assert.Equal(new[] { "midi /data/a.mid", "mp3 /data/a.mp3", "init " }, answers);

            Assert.True(helper.AcceptMp3(".mp3"));
            // AcceptMp3 takes only the exact extension ".mp3". A full file name, or the extension
            // in capitals, is refused.
            Assert.False(helper.AcceptMp3("song.mp3"));
            Assert.False(helper.AcceptMp3(".MP3"));
        }
    }
}
