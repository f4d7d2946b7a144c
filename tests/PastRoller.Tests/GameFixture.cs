using System;
using System.IO;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PastRoller.Tests
{
    /// <summary>
    /// The game as the program starts it, run frame by frame on game time the tests choose.
    /// </summary>
    public class TestGame : GameApplication
    {
        private TimeSpan _total;

        public void Frame(float seconds = 1f / 60f)
        {
            var elapsed = TimeSpan.FromSeconds(seconds);
            _total += elapsed;
            var gameTime = new GameTime(_total, elapsed);
            FrameworkDispatcher.Update();
            Update(gameTime);
            Draw(gameTime);
        }
    }

    /// <summary>
    /// One game for the whole run (one window, one SunBurn), with its saves in a fresh folder.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "pastroller-tests-" + Guid.NewGuid().ToString("N"));

        public TestGame Game { get; private set; }

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            InputManager.SimulatedKeyboard = new KeyboardState();
            Game = new TestGame();
            Game.RunOneFrame();
            PlayUntil(() => Indiefreaks.Xna.Core.Application.GameState.IsLoadingComplete);
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(DataHome))
                Directory.Delete(DataHome, true);
        }

        /// <summary>Plays frames of game time.</summary>
        public void Play(float seconds, float step = 1f / 60f)
        {
            for (float t = 0; t < seconds; t += step)
            {
                Game.Frame(step);
            }
        }

        /// <summary>Plays frames until the condition holds; fails after the given game time.</summary>
        public void PlayUntil(Func<bool> condition, float seconds = 20f, float step = 1f / 60f)
        {
            for (float t = 0; !condition(); t += step)
            {
                Assert.True(t < seconds, "condition not reached in " + seconds + " s of game time");
                Game.Frame(step);
            }
        }

        /// <summary>Holds the keys down for one frame (or more), then lets them go for one frame.</summary>
        public void Press(params Keys[] keys)
        {
            Hold(1f / 60f, keys);
            Release();
        }

        public void Hold(float seconds, params Keys[] keys)
        {
            InputManager.SimulatedKeyboard = new KeyboardState(keys);
            Play(seconds);
        }

        public void Release()
        {
            InputManager.SimulatedKeyboard = new KeyboardState();
            Game.Frame();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
