/*
 * Checks a few pieces of the game outside the content SDK against the stub engine. The Layout
 * helpers are disposable scopes that must close GUILayout groups in nesting order and put
 * GUI.color and GUI.enabled back. LogFormatConfig turns its booleans into LogFormat flags, and
 * GlobalKey hands out the key of the GameKey given to it. ApiRequest is driven against a local
 * HttpListener that answers two requests.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Evvezo.ACM;
using Framework;
using RenbeVik.GMConsole;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BuildTests : EngineTest
    {
        [Fact]
        public void LayoutScopesPairEachBeginWithItsEndAndNest()
        {
            var position = new Vector2(0, 5);
            // Dispose is called by hand below to show that closing twice ends the scroll view only
            // once: a second EndScrollView would find the stub's group stack empty and throw.
            var scroll = Layout.Scroll.ScrollView(ref position);
            using (new Layout.Horizontal())
            {
                using (new Layout.Vertical())
                {
                    // the innermost open group is the vertical one
                    Assert.Throws<ArgumentException>(() => GUILayout.EndHorizontal());
                }
            }
            scroll.Dispose();
            scroll.Dispose();
            // The stub returns the position unchanged, so 5 must survive the ref round trip.
            Assert.Equal(5, position.y);
            Assert.Throws<ArgumentException>(() => GUILayout.EndScrollView());

            var red = new Color(1, 0, 0, 1);
            using (new Layout.SetColor(red))
            {
                using (new Layout.SetColor(new Color(0, 1, 0, 1)))
                {
                }
                // Leaving the inner scope restores red, the color at its start, not white.
                Assert.Equal(red, GUI.color);
                using (new Layout.GUIEnabled(false))
                {
                    Assert.False(GUI.enabled);
                }
                Assert.True(GUI.enabled);
            }
            Assert.Equal(Color.white, GUI.color);
        }

        [Fact]
        public void LogFormatConfigBuildsFlagsComparesAndCopies()
        {
            var config = new LogFormatConfig();
            Assert.Equal(LogFormat.Sender, config.format);
            config.sender = false;
            // With sender off and type and datetime still off, format is Raw.
            Assert.Equal(LogFormat.Raw, config.format);
            config.type = true;
            config.datetime = true;
            // The two flags are combined, and Sender stays out since it was switched off.
            Assert.Equal(LogFormat.DateTime | LogFormat.Type, config.format);

            var copy = new LogFormatConfig(config);
            // Equals compares the settings, dateTimeFormat among them, rather than references.
            Assert.True(copy.Equals(config));
            copy.dateTimeFormat = "yyyy";
            Assert.False(copy.Equals(config));
        }

        [Fact]
        public void GlobalKeyReturnsTheAssignedGameKey()
        {
            var global = EngineHost.AddSceneObject<GlobalKey>("GlobalKey");
            var gameKey = new GameObject("GameKey").AddComponent<GameKey>();
            gameKey.key = "content-key";
            global.gamekey = gameKey;
            EngineHost.Frame();

            Assert.Equal("content-key", GlobalKey.Instance.GetGlobalKey());
            Assert.Equal("MIDI_KEY_PLACEHOLDER", GlobalKey.Instance.GetMidiKey());
            Assert.NotNull(global.GetComponent<GlobalData>());
        }

        [Fact]
        public void ApiRequestGetsAndPostsAndRefusesALowerCaseMethod()
        {
            var listener = new HttpListener();
            int port = FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string received = null;
            // Serves exactly two requests and answers the nth with "answer n", counting from 0;
            // received keeps only the latest request's method, content type and body.
            var serve = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        received = context.Request.HttpMethod + " " + context.Request.ContentType + " " + reader.ReadToEnd();
                    }
                    var answer = System.Text.Encoding.UTF8.GetBytes("answer " + i);
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            });
            try
            {
                var url = "http://127.0.0.1:" + port + "/api";
                var get = new ApiRequest(url, "GET");
                Assert.Equal("answer 0", get.GetResponse());
                Assert.Equal("OK", get.Status);

                // The form body holds a non-ASCII letter, which the server reads back with
                // StreamReader's default UTF-8; the content type is set by ApiRequest itself, as
                // the test gives none.
                var post = new ApiRequest(url, "POST", "msg=héllo");
                Assert.Equal("answer 1", post.GetResponse());
                Assert.Equal("POST application/x-www-form-urlencoded msg=héllo", received);

                // The lower-case method is refused in the constructor, so the server still sees
                // only two requests.
                var refused = Assert.Throws<Exception>(() => new ApiRequest(url, "post"));
                Assert.Equal("Invalid Method Type", refused.Message);
                serve.Wait(5000);
            }
            finally
            {
                // Closing makes a pending GetContext throw, which ends the serving task if fewer
                // than two requests came.
                listener.Close();
            }
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick an unused port, which is read back and released for the
            // HttpListener.
            var socket = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
