using System;
using System.IO;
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
}
