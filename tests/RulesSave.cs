/*
 * Saves a MetaData through SaveGame into a temporary folder named by the persistent-data-path
 * environment variable, then loads it back. It checks that a repeated Set replaces the earlier
 * value and that a missing key reports false. The variable is restored and the folder deleted in
 * finally, even when an assertion fails.
 */
using System;
using System.IO;
using BayatGames.SaveGamePro;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MetaData written and read back through SaveGame in a folder of its own.
    /// </summary>
    [Collection("InProcess")]
    public class RulesSave
    {
        private const string PathVariable = "UNITY_PERSISTENT_DATA_PATH";

        [Fact]
        public void MetaDataRoundTripsThroughSaveGame()
        {
            string old = Environment.GetEnvironmentVariable(PathVariable);
            // A new GUID per run gives each run its own empty folder.
            string folder = Path.Combine(Path.GetTempPath(), "rules-save-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(PathVariable, folder);
            try
            {
                var meta = new MetaData();
                meta.Set("lv", 3);
                // The second Set of "lv" replaces the first, so the loaded value is 5.
                meta.Set("lv", 5);
                meta.Set("name", "麦田");
                SaveGame.Save("Rules/meta", meta);

                var loaded = SaveGame.Load<MetaData>("Rules/meta", null);

                Assert.Equal(5, loaded.Get<int>("lv"));
                Assert.Equal("麦田", loaded.Get<string>("name"));
                Assert.False(loaded.Has("gold"));
            }
            finally
            {
                Environment.SetEnvironmentVariable(PathVariable, old);
                Directory.Delete(folder, true);
            }
        }
    }
}
