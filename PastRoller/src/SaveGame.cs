/*
 * Keeps progress and high scores and writes itself with XmlSerializer on the shared storage
 * device. Max levels are kept per difficulty in a two-slot array indexed by the enum value minus
 * one. High scores for every difficulty and level share one list; each read filters and sorts it
 * for one difficulty and level. AddScore trims that pair back to MAX_HIGHSCORES. Load and Save do
 * nothing while the device is not ready.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Indiefreaks.Xna.Core;
using LannoRix.Utils;

namespace PastRoller
{
    public enum Difficulty
    {
        /// <summary>
        /// Values start at 1 because SaveGame indexes MaxLevels with value - 1; another difficulty
        /// would need a larger array.
        /// </summary>
        Normal = 1,
        Plus = 2
    }

    public class HighScoreItem
    {
        public string Name { get; set; }
        public int Score { get; set; }
        public int Lives { get; set; }
        public int Level { get; set; }
        public Difficulty Difficulty { get; set; }
    }

    /// <summary>
    /// Progress and high scores, written with XmlSerializer like SaveConfig.
    /// </summary>
    public class SaveGame
    {
        public const string SaveGameContainerName = "SaveGame";
        public const string SaveGameFileName = "SaveGame.sav";

        public SaveGame()
        {
            Difficulty = Difficulty.Normal;
            // A new save has a max level of 0 for both difficulties.
            MaxLevels = new int[2];
            HighScores = new List<HighScoreItem>();
        }

        /// <summary>
        /// Highest difficulty unlocked.
        /// </summary>
        public Difficulty Difficulty { get; set; }
        public string PlayerName { get; set; }
        public int[] MaxLevels { get; set; }
        public List<HighScoreItem> HighScores { get; set; }

        public int GetMaxLevel(Difficulty difficulty)
        {
            // Normal reads slot 0 and Plus reads slot 1; any other value is outside the array and
            // throws.
            return MaxLevels[(int)difficulty - 1];
        }

        public void SetMaxLevel(Difficulty difficulty, int level)
        {
            MaxLevels[(int)difficulty - 1] = level;
        }

        private List<HighScoreItem> GetScores(Difficulty difficulty, int level)
        {
            // ToList builds a new list, so callers can add to the result without changing
            // HighScores.
            return HighScores.Where(item => item.Difficulty == difficulty && item.Level == level).OrderByDescending(item => item.Score).ToList();
        }

        public bool IsHighScore(Difficulty difficulty, int level, int points)
        {
            var scores = GetScores(difficulty, level);
            // While fewer than MAX_HIGHSCORES scores exist, any score qualifies, even 0. Once the
            // table is full, a score must be strictly higher than the lowest one; a tie does not
            // qualify.
            return scores.Count < GameConfig.MAX_HIGHSCORES || points > scores[scores.Count - 1].Score;
        }

        public void AddScore(int level, string name, int points, int lives, Difficulty difficulty)
        {
            HighScores.Add(new HighScoreItem { Name = name, Score = points, Lives = lives, Level = level, Difficulty = difficulty });
            // The new score is added first, then every entry ranked past the limit is removed.
            // OrderByDescending is stable, so when the new score ties the lowest, the older entry
            // comes first and the new one is dropped. The loop walks a copy, so removing from
            // HighScores during it is allowed.
            foreach (var item in GetScores(difficulty, level).Skip(GameConfig.MAX_HIGHSCORES))
            {
                HighScores.Remove(item);
            }
        }

        /// <summary>
        /// Always MAX_HIGHSCORES items, best first; empty places read NONE with a score of 0.
        /// </summary>
        public IList<HighScoreItem> GetHighScoreItems(Difficulty difficulty, int level)
        {
            var scores = GetScores(difficulty, level);
            while (scores.Count < GameConfig.MAX_HIGHSCORES)
            {
                // Padding goes only into the returned copy, never into HighScores; Score and Lives
                // keep their default of 0.
                scores.Add(new HighScoreItem { Name = GameTools.localize("NONE"), Level = level, Difficulty = difficulty });
            }
            return scores;
        }

        public void Load()
        {
            if (Application.Storage.SharedDevice.IsReady && Application.Storage.SharedDevice.FileExists(SaveGameContainerName, SaveGameFileName))
            {
                // With no saved file, or when the device is not ready, the defaults set by the
                // constructor stay.
                Application.Storage.SharedDevice.Load(SaveGameContainerName, SaveGameFileName, LoadSaveGame);
            }
        }

        void LoadSaveGame(Stream stream)
        {
            // Deserialize builds a separate SaveGame, and its fields are copied onto this one, so
            // code holding this instance sees the loaded data.
            var data = (SaveGame)new XmlSerializer(typeof(SaveGame)).Deserialize(stream);
            Difficulty = data.Difficulty;
            PlayerName = data.PlayerName;
            MaxLevels = data.MaxLevels;
            HighScores = data.HighScores;
        }

        public void Save()
        {
            if (Application.Storage.SharedDevice.IsReady)
            {
                if (Application.Storage.SharedDevice.FileExists(SaveGameContainerName, SaveGameFileName))
                {
                    // Any existing file is deleted before the new one is written.
                    Application.Storage.SharedDevice.Delete(SaveGameContainerName, SaveGameFileName);
                }

                Application.Storage.SharedDevice.Save(SaveGameContainerName, SaveGameFileName, stream => new XmlSerializer(typeof(SaveGame)).Serialize(stream, this));
            }
        }
    }
}
