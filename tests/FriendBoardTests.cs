/*
 * Tests that the friend board fills its list of friend ids from a JSON friends file that the
 * environment variable FB_FRIENDS_FILE names, and empties it when that file can't be read. Each
 * test creates the board as a scene object, calls OnShow, then runs the engine until the ids
 * appear or a set time passes.
 */
using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FriendBoardTests : EngineTest
    {
        private readonly FriendBoard board;

        public FriendBoardTests()
        {
            board = EngineHost.AddSceneObject<FriendBoard>("FriendBoard");
        }

        public override void Dispose()
        {
            // Clears the variable so no later test reads this test's friends file.
            Environment.SetEnvironmentVariable("FB_FRIENDS_FILE", null);
            base.Dispose();
        }

        private string FriendsFile()
        {
            var file = Path.Combine(DataPath, "friends.json");
            // The ids are written out of order (30, 10, 20), so a list that comes back sorted
            // would fail the first test.
            File.WriteAllText(file, "{\"data\":[{\"id\":\"30\",\"name\":\"C\"},{\"id\":\"10\",\"name\":\"A\"},{\"id\":\"20\",\"name\":\"B\"}]}");
            Environment.SetEnvironmentVariable("FB_FRIENDS_FILE", file);
            return file;
        }

        [Fact]
        public void OnShowLoadsTheFriendsIdsInTheGraphAnswersOrder()
        {
            FriendsFile();
            board.OnShow();
            Assert.True(EngineHost.RunUntil(() => Scenes.FriendIds(board).Count > 0, 2f));
            Assert.Equal(new[] { "30", "10", "20" }, Scenes.FriendIds(board));
        }

        [Fact]
        public void AnErrorAnswerLeavesTheListEmpty()
        {
            // The file is written and then deleted, so the variable names a path that no longer
            // exists.
            File.Delete(FriendsFile());
            board.OnShow();
            EngineHost.Run(0.3f);
            Assert.Empty(Scenes.FriendIds(board));

            FriendsFile();
            board.OnShow();
            EngineHost.RunUntil(() => Scenes.FriendIds(board).Count > 0, 2f);
            // A second OnShow that fails after one that succeeded must clear the list it filled
            // before, not keep it.
            File.Delete(FriendsFile());
            board.OnShow();
            Assert.True(EngineHost.RunUntil(() => Scenes.FriendIds(board).Count == 0, 2f));
        }
    }
}
