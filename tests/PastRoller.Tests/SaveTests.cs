/*
 * Checks that SaveGame and SaveConfig survive a round trip through their files under the fixture's
 * data home, and checks the in-memory high-score rules. The persistence tests run inside
 * WithoutSaveFiles, which removes both save files, runs the body and then puts back the game's
 * save objects and the files as they were. LoadBackup stands in for a restart: each test swaps in
 * a fresh object, then checks what comes back from the file. The two high-score tests work on a
 * fresh SaveGame and do not go through WithoutSaveFiles.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using Xunit;

namespace PastRoller.Tests
{
    /// <summary>
    /// Shares the game fixture with the play tests, so the save files and the game's saves are
    /// never changed while another test class is running.
    /// </summary>
    [Collection("Game")]
    public class SaveTests
    {
        private static readonly string SaveGamePath = Path.Combine(GameFixture.DataHome, "LannoRix", "SaveGame", "SaveGame.sav");
        private static readonly string SaveConfigPath = Path.Combine(GameFixture.DataHome, "LannoRix", "SaveConfig", "SaveConfig.sav");
        private readonly GameFixture _fixture;

        public SaveTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        // Runs the test with no save files, then puts back the files and the game's saves as they were.
        private void WithoutSaveFiles(Action test)
        {
            var game = _fixture.Game;
            var paths = new[] { SaveGamePath, SaveConfigPath };
            // The bytes are read before anything is deleted; null marks a file that did not exist,
            // so the finally block deletes any file the test created.
            var kept = paths.Select(path => File.Exists(path) ? File.ReadAllBytes(path) : null).ToArray();
            var saveGame = game.SaveGame;
            var saveConfig = game.SaveConfig;
            try
            {
                foreach (var path in paths.Where(File.Exists))
                {
                    File.Delete(path);
                }
                test();
            }
            finally
            {
                // The game's save objects are put back first, so UpdateSunBurn works from the
                // settings the game had before the test.
                game.SaveGame = saveGame;
                game.SaveConfig = saveConfig;
                game.UpdateSunBurn();
                for (int i = 0; i < paths.Length; i++)
                {
                    if (kept[i] != null)
                        File.WriteAllBytes(paths[i], kept[i]);
                    else if (File.Exists(paths[i]))
                        File.Delete(paths[i]);
                }
            }
        }

        [Fact]
        public void ProgressScoresAndNameComeBackAfterARestart()
        {
            WithoutSaveFiles(() =>
            {
                // The name has a non-ASCII letter, so the round trip also covers that character.
                var save = new SaveGame { Difficulty = Difficulty.Plus, PlayerName = "Zoé" };
                save.SetMaxLevel(Difficulty.Normal, 4);
                save.SetMaxLevel(Difficulty.Plus, 2);
                save.AddScore(2, "Zoé", 1500, 3, Difficulty.Plus);
                save.Save();
                Assert.True(File.Exists(SaveGamePath));

                var game = _fixture.Game;
                game.SaveGame = new SaveGame();
                game.LoadBackup();
                // Difficulty is compared through its integer value: above 1 means the saved Plus
                // came back.
                Assert.True((int)game.SaveGame.Difficulty > 1);
                Assert.Equal("Zoé", game.SaveGame.PlayerName);
                Assert.Equal(4, game.SaveGame.GetMaxLevel(Difficulty.Normal));
                Assert.Equal(2, game.SaveGame.GetMaxLevel(Difficulty.Plus));
                var best = game.SaveGame.GetHighScoreItems(Difficulty.Plus, 2)[0];
                Assert.Equal(("Zoé", 1500, 3), (best.Name, best.Score, best.Lives));
                // A level with no score saved still has entries, and its top entry has a score of
                // 0.
                Assert.Equal(0, game.SaveGame.GetHighScoreItems(Difficulty.Normal, 2)[0].Score);
            });
        }

        [Fact]
        public void MissingFilesKeepTheDefaults()
        {
            WithoutSaveFiles(() =>
            {
                var game = _fixture.Game;
                game.SaveGame = new SaveGame();
                game.SaveConfig = new SaveConfig();
                game.SaveGame.Load();
                game.SaveConfig.Load();
                game.LoadBackup();

                Assert.False((int)game.SaveGame.Difficulty > 1);
                Assert.Null(game.SaveGame.PlayerName);
                Assert.Equal(0, game.SaveGame.GetMaxLevel(Difficulty.Normal));
                Assert.Equal(0, game.SaveGame.GetMaxLevel(Difficulty.Plus));
                var items = game.SaveGame.GetHighScoreItems(Difficulty.Normal, 1);
                // With no file, each list is filled with MAX_HIGHSCORES entries, each named with
                // the localized NONE text and scoring 0.
                Assert.Equal(GameConfig.MAX_HIGHSCORES, items.Count);
                var none = Localization.getInstance().languageTexts[GameApplication.ISOLanguage]["NONE"];
                Assert.All(items, item => Assert.Equal((none, 0), (item.Name, item.Score)));

                Assert.Equal(new Vector2(1280, 720), game.SaveConfig.GetResolution());
                Assert.Equal(4, game.SaveConfig.GetConfigValue(ConfigItem.OptionType.anisotropy));
                Assert.Equal(3, game.SaveConfig.GetConfigValue(ConfigItem.OptionType.textureSampling));
                // An older file without every option changes only the options it holds.
                game.SaveConfig.LoadSaveConfigData(new SaveConfigData { ConfigItems = new[] { new ConfigItem(ConfigItem.OptionType.resolution, 4) } });
                Assert.Equal(new Vector2(1024, 768), game.SaveConfig.GetResolution());
                Assert.Equal(4, game.SaveConfig.GetConfigValue(ConfigItem.OptionType.anisotropy));
            });
        }

        [Fact]
        public void OptionsComeBackThroughSaveConfigDataAfterARestart()
        {
            WithoutSaveFiles(() =>
            {
                var config = new SaveConfig();
                config.SetConfigValue(ConfigItem.OptionType.resolution, 1);
                config.SetConfigValue(ConfigItem.OptionType.anisotropy, 16);
                config.Save();
                SaveConfigData data;
                // Reading the file with XmlSerializer checks the format on disk directly, not only
                // through SaveConfig.
                using (var file = File.OpenRead(SaveConfigPath))
                {
                    data = (SaveConfigData)new XmlSerializer(typeof(SaveConfigData)).Deserialize(file);
                }
                // Saving writes one item for every option type, not just the two that were set.
                Assert.Equal(Enum.GetValues<ConfigItem.OptionType>().Length, data.ConfigItems.Length);
                Assert.Contains(data.ConfigItems, item => item.ConfigOptionType == ConfigItem.OptionType.anisotropy && item.Value == 16);

                var game = _fixture.Game;
                game.SaveConfig = new SaveConfig();
                game.LoadBackup();
                Assert.Equal(new Vector2(640, 480), game.SaveConfig.GetResolution());
                // LoadBackup also passes the loaded anisotropy on to SunBurn's preferences.
                Assert.Equal(16, SunBurnSystemPreferences.MaxAnisotropy);
            });
        }

        [Fact]
        public void HighScoresAreKeptBestFirstAndCutPerDifficultyAndLevel()
        {
            var save = new SaveGame();
            int count = GameConfig.MAX_HIGHSCORES + 2;
            for (int i = 0; i < count; i++)
            {
                // When 7 shares no factor with count, (i × 7 % count + 1) visits each of 1 to
                // count once, so scores 10 to count × 10 arrive out of order.
                save.AddScore(1, "P" + i, (i * 7 % count + 1) * 10, 2, Difficulty.Normal);
            }
            save.AddScore(1, "PLUS", 5, 1, Difficulty.Plus);
            save.AddScore(2, "OTHER", 1, 1, Difficulty.Normal);

            // The kept list holds the top MAX_HIGHSCORES scores, from count × 10 down to 30, so
            // the two lowest (10 and 20) are cut.
            var expected = Enumerable.Range(3, GameConfig.MAX_HIGHSCORES).Reverse().Select(n => n * 10);
            Assert.Equal(expected, save.GetHighScoreItems(Difficulty.Normal, 1).Select(item => item.Score));
            // The stored list is cut too, not just the view: MAX_HIGHSCORES entries, plus the Plus
            // entry and the level-2 entry.
            Assert.Equal(GameConfig.MAX_HIGHSCORES + 2, save.HighScores.Count);
            Assert.Equal(5, save.GetHighScoreItems(Difficulty.Plus, 1)[0].Score);
            Assert.Equal("OTHER", save.GetHighScoreItems(Difficulty.Normal, 2)[0].Name);
        }

        [Fact]
        public void IsHighScoreTakesAFreePlaceOrBeatingTheLowestKept()
        {
            var save = new SaveGame();
            for (int i = 1; i < GameConfig.MAX_HIGHSCORES; i++)
            {
                // This fills all but one place with scores from 200 to MAX_HIGHSCORES × 100.
                save.AddScore(1, "P", (i + 1) * 100, 2, Difficulty.Normal);
            }
            Assert.True(save.IsHighScore(Difficulty.Normal, 1, 1));

            save.AddScore(1, "P", 100, 2, Difficulty.Normal);
            // With every place taken, equalling the lowest kept score (100) is not enough; 101
            // beats it.
            Assert.False(save.IsHighScore(Difficulty.Normal, 1, 100));
            Assert.True(save.IsHighScore(Difficulty.Normal, 1, 101));
            // Other difficulties and levels have their own lists with free places.
            Assert.True(save.IsHighScore(Difficulty.Plus, 1, 1));
            Assert.True(save.IsHighScore(Difficulty.Normal, 2, 1));
        }
    }
}
