/*
 * Tests the gameplay loading screen for three kinds of song: a song bundled with the game (id 1),
 * a song the content server serves and the game caches (id 2), and an ACM song read through
 * ACM_CONTENT_DIR (id 3). Each test writes the chosen song into the player data file, builds the
 * gameplay scene at ten times game speed, and waits for the loading canvas to hide. AssertPlaying
 * then checks that notes, obstacles, audio, input and the track are all running. The last test
 * checks on its own how NoteGeneration turns a MIDI file into notes through the tempo map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvezo.Data;
using Evvezo.PianoVirtual;
using Example;
using NAudio.Midi;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The gameplay scene as the example builds it, loading each kind of song.
    /// </summary>
    public class LoadingScreenTests : ContentServerTest
    {
        /// <summary>
        /// The StreamingAssets folder copied next to the test binaries. It holds song1.mp3 and
        /// song1.mid, which supply every song file in these tests.
        /// </summary>
        private static readonly string Bundled = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        private LoadingGamePlayCtrl loading;

        public LoadingScreenTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "songs"));
            Directory.CreateDirectory(Path.Combine(Root, "acm"));
            // The same bundled song is served under two other names: as remote song2 from the
            // server root, and as ACM song s1 from the acm folder.
            File.Copy(Path.Combine(Bundled, "song1.mp3"), Path.Combine(Root, "songs", "song2.mp3"));
            File.Copy(Path.Combine(Bundled, "song1.mid"), Path.Combine(Root, "songs", "song2.mid"));
            File.Copy(Path.Combine(Bundled, "song1.mp3"), Path.Combine(Root, "acm", "s1.mp3"));
            File.Copy(Path.Combine(Bundled, "song1.mid"), Path.Combine(Root, "acm", "s1.mid"));
            Environment.SetEnvironmentVariable("ACM_CONTENT_DIR", Path.Combine(Root, "acm"));
        }

        public override void Dispose()
        {
            base.Dispose();
            // This runs after base.Dispose, so ACM_CONTENT_DIR stays set while the base class
            // tears down.
            Environment.SetEnvironmentVariable("ACM_CONTENT_DIR", null);
        }

        /// <summary>
        /// Saves the player's song choice, builds the scene and runs until the canvas hides.
        /// </summary>
        private bool Play(long song)
        {
            Build(song);
            // Returns false if the canvas is still shown after 10 seconds. The offline test uses
            // this to detect a load that stopped.
            return EngineHost.RunUntil(() => !loading.myCanvas.enabled, 10f);
        }

        private void Build(long song)
        {
            // ball 2 and road 2 are fixed, so the 11 checked in AssertPlaying is the same in every
            // test.
            File.WriteAllText(Path.Combine(DataPath, PlayerDataService.FILE_NAME), "{\"settingPlayerData\":{\"song\":" + song + ",\"ball\":2,\"road\":2}}");
            loading = Scenes.BuildGameplay();
            Time.timeScale = 10f;
        }

        private void AssertPlaying(int notes)
        {
            InfiniteTrack track = loading.infiniteTrack;
            // notes differs by song kind: 40 for a full song, 5 for the filtered ACM song.
            Assert.Equal(notes, track.Notes.Count);
            Assert.NotEmpty(track.Obstacles);
            Assert.True(track.GetComponent<AudioSource>().isPlaying);
            Assert.True(loading.tapGesture.enabled);
            Assert.True(loading.curvyCtrl.IsPlaying);
            Assert.Equal(400, loading.progressBarValue.rectTransform.sizeDelta.x);
            Assert.Equal(11, loading.ballCtrl.BallModelId);
            Assert.False(loading.btnRetry.activeSelf);
        }

        [Fact]
        public void ABundledSongLoadsAndGameplayStarts()
        {
            Assert.True(Play(1));
            AssertPlaying(40);
            Assert.Equal(1, loading.infiniteTrack.ThemeIdCurrent);
            Assert.Equal("Roboto", GameObject.Find("BackText").GetComponent<UnityEngine.UI.Text>().font.name);
        }

        [Fact]
        public void ARemoteSongIsDownloadedCachedAndThenReadFromTheCache()
        {
            Assert.True(Play(2));
            AssertPlaying(40);
            // The MIDI file must land in DataPath byte for byte as the server sent it. For the
            // MP3, the test checks only that the file exists.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Root, "songs", "song2.mid")), File.ReadAllBytes(Path.Combine(DataPath, "song2.mid")));
            Assert.True(File.Exists(Path.Combine(DataPath, "song2.mp3")));

            EngineHost.Quit();
            // With the server stopped and the scene rebuilt, the second load can succeed only by
            // reading the files cached in DataPath.
            StopServer();
            Assert.True(Play(2));
            AssertPlaying(40);
        }

        [Fact]
        public void AnAcmSongIsReadAtItsTabThenFilteredToItsLineAndShare()
        {
            Assert.True(Play(3));
            // Tab 2 reads the Normal octave; of its notes on line 1, the first half of each ten stay
            List<NoteData> normal = null;
            // Parses the same bundled MIDI file directly to work out which notes the scene should
            // keep.
            NoteGeneration.LoadFileContent(File.ReadAllBytes(Path.Combine(Bundled, "song1.mid")), Difficulty.Normal, notes => normal = notes, error => { });
            var line = normal.Where(n => n.stringIndex == 1).ToList();
            Assert.Equal(6, line.Count);
            AssertPlaying(5);
            Assert.Equal(line.Take(5).Select(n => n.time), loading.infiniteTrack.Notes.Select(n => n.time));
        }

        [Fact]
        public void AnAcmSongWhoseFilesTheServiceLacksShowsRetryAndRedownloadFetchesThem()
        {
            string mp3 = Path.Combine(Root, "acm", "s1.mp3");
            string midi = Path.Combine(Root, "acm", "s1.mid");
            // Moving both files away makes the service lack the MP3 and the MIDI file for s1.
            File.Move(mp3, mp3 + ".away");
            File.Move(midi, midi + ".away");
            Build(3);
            Assert.True(EngineHost.RunUntil(() => loading.btnRetry.activeSelf, 10f));
            // With both files missing, the screen shows string 101 together with the retry button.
            Assert.Equal(CyraraLocalization.Instance.GetString(101), loading.progressBarMessage.text);

            File.Move(mp3 + ".away", mp3);
            loading.Redownload();
            Assert.True(EngineHost.RunUntil(() => loading.btnRetry.activeSelf, 10f));
            // With only the MIDI file still missing, the message changes to string 103.
            Assert.Equal(CyraraLocalization.Instance.GetString(103), loading.progressBarMessage.text);

            File.Move(midi + ".away", midi);
            loading.Redownload();
            Assert.True(EngineHost.RunUntil(() => !loading.myCanvas.enabled, 10f));
            AssertPlaying(5);
        }

        [Fact]
        public void OfflineAnUncachedSongShowsTheMessageAndRetryAndRedownloadGoesOnOnceOnline()
        {
            Environment.SetEnvironmentVariable("UNITY_OFFLINE", "1");
            // UNITY_OFFLINE marks the device as offline. Song 2 has not been cached yet, so the
            // load stops and Play returns false.
            Assert.False(Play(2));
            Assert.Equal(CyraraLocalization.Instance.GetString(101), loading.progressBarMessage.text);
            Assert.StartsWith("No internet connection", loading.progressBarMessage.text);
            Assert.True(loading.btnRetry.activeSelf);

            Environment.SetEnvironmentVariable("UNITY_OFFLINE", null);
            loading.Redownload();
            // Redownload hides the retry button before it returns, not on a later frame.
            Assert.False(loading.btnRetry.activeSelf);
            Assert.True(EngineHost.RunUntil(() => !loading.myCanvas.enabled, 10f));
            AssertPlaying(40);
        }

        [Fact]
        public void TheBackButtonLoadsTheMainMenu()
        {
            Play(1);
            loading.OnBackClicked();
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // Unity's overloaded == returns true for a destroyed object, so this shows that
            // loading the scene destroyed the loading controller.
            Assert.True(loading == null);
        }

        [Fact]
        public void NoteGenerationReadsOneOctaveThroughTheTempoMap()
        {
            // The file has one track at 480 ticks per beat. The tempo changes at tick 960 from
            // 500000 to 250000 microseconds per beat.
            var events = new MidiEventCollection(1, 480);
            events.AddEvent(new TempoEvent(500000, 0), 0);
            events.AddEvent(new TempoEvent(250000, 960), 0);
            foreach (var (tick, note) in new[] { (0, 95), (480, 96), (1440, 98), (1440, 108), (1920, 107) })
            {
                events.AddEvent(new NoteOnEvent(tick, 1, note, 100, 60), 0);
                // Each note lasts 60 ticks.
                events.AddEvent(new NoteEvent(tick + 60, 1, MidiCommandCode.NoteOff, note, 0), 0);
            }
            events.PrepareForExport();
            var file = Path.Combine(DataPath, "chart.mid");
            MidiFile.Export(file, events);

            List<NoteData> notes = null;
            NoteGeneration.LoadFileContent(File.ReadAllBytes(file), Difficulty.Expert, result => notes = result, error => { });
            // 120 bpm for the first two beats, then 240 bpm
            Assert.Equal(new[] { "0@0.5", "2@1.25", "11@1.5" }, notes.Select(n => n.stringIndex + "@" + n.time));

            NoteGeneration.LoadFileContent(File.ReadAllBytes(file), Difficulty.Expert_Plus, result => notes = result, error => { });
            // Expert_Plus keeps a single note with index 0, which fits an octave that starts at
            // 108.
            Assert.Equal(new[] { 0 }, notes.Select(n => n.stringIndex));

            string failure = null;
            // Four bytes that are not a MIDI file must call the error callback with a message that
            // is not empty, and no success result may come after it.
            NoteGeneration.LoadFileContent(new byte[] { 1, 2, 3, 4 }, Difficulty.Easy, result => failure = "success", error => failure = error);
            Assert.False(string.IsNullOrEmpty(failure));
            Assert.NotEqual("success", failure);
        }
    }
}
