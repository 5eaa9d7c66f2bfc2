using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The code keeps static singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A temp folder as persistentDataPath for each test; the scene is quit afterwards.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath;

        protected EngineTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("UNITY_OFFLINE", null);
        }

        public virtual void Dispose()
        {
            EngineHost.Quit();
            Environment.SetEnvironmentVariable("UNITY_OFFLINE", null);
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// The content server replacement on 127.0.0.1, serving Root; every request goes through it as
    /// the proxy, so the code's own hosts reach it unchanged.
    /// </summary>
    public abstract class ContentServerTest : EngineTest
    {
        protected readonly string Root;
        private readonly int port = BuildTests.FreePort();
        private readonly IWebProxy previousProxy = HttpClient.DefaultProxy;
        private WebApplication server;

        protected ContentServerTest()
        {
            Root = Path.Combine(DataPath, "server");
            Directory.CreateDirectory(Root);
            StartServer();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        /// <summary>Starts the server again on the same port.</summary>
        protected void StartServer()
        {
            server = ContentServer.Server.Start(Root, "http://127.0.0.1:" + port);
        }

        protected void StopServer()
        {
            server.StopAsync().Wait();
        }

        public override void Dispose()
        {
            base.Dispose();
            HttpClient.DefaultProxy = previousProxy;
            StopServer();
        }
    }
}
