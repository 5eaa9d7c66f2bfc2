// The host's part: does what the engine would do with a scene. It builds the scene's objects, sets
// their serialized fields, runs the player loop for a while, then quits as the engine does.
//
//   dotnet run --project example [-- gameplay SECONDS]               the game's start: the loading screen
//   dotnet run --project example -- acm KEY SONG_ID [SECONDS]    the content SDK's example
//   dotnet run --project example -- inhouse SONG_ID              the in-house helper's example
//   dotnet run --project example -- friends [SECONDS]            the friends board
using System;
using Evvezo.ACM;
using Evvezo.Acm;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "gameplay";
            switch (mode)
            {
                case "gameplay":
                    RunGameplay(args.Length > 1 ? float.Parse(args[1]) : 8f);
                    break;
                case "acm":
                    RunContentSdk(args[1], args[2], args.Length > 3 ? float.Parse(args[3]) : 1f);
                    break;
                case "friends":
                    RunFriendBoard(args.Length > 1 ? float.Parse(args[1]) : 1f);
                    break;
                case "inhouse":
                    RunInHouseHelper(args[1]);
                    break;
                default:
                    Console.Error.WriteLine("usage: [gameplay SECONDS] | acm KEY SONG_ID [SECONDS] | inhouse SONG_ID | friends [SECONDS]");
                    return 2;
            }
            EngineHost.Quit();
            return 0;
        }

        /// <summary>
        /// Builds the gameplay scene, runs the player loop for the given seconds, then prints the
        /// loading screen's outcome.
        /// </summary>
        private static void RunGameplay(float seconds)
        {
            LoadingGamePlayCtrl loading = Scenes.BuildGameplay();
            EngineHost.Run(seconds);
            InfiniteTrack track = loading.infiniteTrack;
            Console.WriteLine("message: " + loading.progressBarMessage.text);
            Console.WriteLine("retry button shown: " + loading.btnRetry.activeSelf);
            Console.WriteLine("track notes: " + track.Notes.Count + ", obstacles: " + track.Obstacles.Count + ", theme: " + track.ThemeIdCurrent);
            Console.WriteLine("music playing: " + track.GetComponent<AudioSource>().isPlaying);
            Console.WriteLine("tapping enabled: " + loading.tapGesture.enabled);
            Console.WriteLine("loading canvas shown: " + loading.myCanvas.enabled);
        }

        /// <summary>
        /// Adds the friends board and calls OnShow as its button would, runs the player loop for the
        /// given seconds, then prints the friends' ids that the board holds.
        /// </summary>
        private static void RunFriendBoard(float seconds)
        {
            FriendBoard board = EngineHost.AddSceneObject<FriendBoard>("FriendBoard");
            board.OnShow();
            EngineHost.Run(seconds);
            Console.WriteLine("friends: " + string.Join(", ", Scenes.FriendIds(board)));
        }

        /// <summary>
        /// Adds an ACMSDK object, initializes it with the key, gets the song's mp3 and MIDI and sends a
        /// song_start, printing what each callback received; then runs on for the given seconds, in which
        /// the SDK resends its queued reports every 30 s.
        /// </summary>
        private static void RunContentSdk(string key, string songId, float seconds)
        {
            ACMSDK sdk = EngineHost.AddSceneObject<ACMSDK>("ACMSDK");
            EngineHost.Frame();
            bool done = false;
            sdk.Initialize(key, reason =>
            {
                Console.WriteLine("init fail: " + reason);
                done = true;
            }, config =>
            {
                Console.WriteLine("init success: " + string.Join(", ", config.data.ConvertAll(song => song.song_id)));
                sdk.GetFileMp3(songId, reason =>
                {
                    Console.WriteLine("mp3 fail: " + reason);
                    done = true;
                }, (info, path) =>
                {
                    Console.WriteLine("mp3 success: " + path + " (from " + info.url + ")");
                    sdk.GetFileMidi(songId, reason =>
                    {
                        Console.WriteLine("midi fail: " + reason);
                        done = true;
                    }, (midiInfo, midiPath) =>
                    {
                        Console.WriteLine("midi success: " + midiPath + " (from " + midiInfo.url + ")");
                        done = true;
                    });
                });
                sdk.SendEventSongStart(songId, 1, "free");
            });
            EngineHost.RunUntil(() => done, 60f);
            EngineHost.Run(seconds);
        }
    
        /// <summary>
        /// With the scene's InHouseAcmHelper object: initializes the helper, then gets the song's mp3
        /// and MIDI through the Android SDK, printing what each callback received.
        /// </summary>
        private static void RunInHouseHelper(string songId)
        {
            Scenes.AddInHouseAcmHelper();
            EngineHost.Frame();
            bool done = false;
            InHouseAcmHelper helper = InHouseAcmHelper.Instance;
            helper.Initialize((config, text) =>
            {
                Console.WriteLine("init success; ACM initialized: " + helper.IsAdsProviderInitialized(InHouseAcm.NAME));
                helper.GetFileMp3(songId, songId, () =>
                {
                    Console.WriteLine("mp3 fail");
                    done = true;
                }, path =>
                {
                    Console.WriteLine("mp3 success: " + path);
                    helper.GetFileMidi(songId, () =>
                    {
                        Console.WriteLine("midi fail");
                        done = true;
                    }, midiPath =>
                    {
                        Console.WriteLine("midi success: " + midiPath);
                        done = true;
                    });
                });
            });
            EngineHost.RunUntil(() => done, 60f);
        }
    }
}
