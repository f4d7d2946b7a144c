using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Logic;
using Microsoft.Xna.Framework;
using PastRoller.Logic.Behaviors;

namespace PastRoller.Logic
{
    /// <summary>
    /// The player agent on the ball: game keys, hearts, gauge and points. Its behaviours only run
    /// while Enabled.
    /// </summary>
    public class Player : PlayerAgent
    {
        private readonly PlayerInputBehavior _playerInputBehavior;

        public Difficulty Difficulty { get; set; }
        public bool Enabled { get; set; }
        public int Lives { get; private set; }
        public int Points { get; private set; }
        public int LivePoints { get; set; }
        public bool OnTrail { get; set; }
        /// <summary>
        /// Successes in a row, shown by the gauge.
        /// </summary>
        public int ConsecutiveSuccess { get; private set; }

        /// <summary>
        /// One per heart, at least 1.
        /// </summary>
        public int Multiplier
        {
            get { return Math.Max(1, Lives); }
        }

        public Player()
        {
            _playerInputBehavior = new PlayerInputBehavior(((PlayGameState)Application.GameState).Level);
            AddBehavior(_playerInputBehavior);
            Lives = GameConfig.DEFAULT_LIFE;
        }

        public override void OnUpdate(GameTime gameTime)
        {
            if (Enabled)
                base.OnUpdate(gameTime);
        }

        public void AddLivePointsToPoints()
        {
            Points += LivePoints * Multiplier;
            ((PlayGameState)Application.GameState).ActivateLivePoints();
        }

        /// <summary>
        /// A full gauge (MAX_CONSECUTIVE_SUCCESS in a row) adds a heart and empties.
        /// </summary>
        public void AddSucess()
        {
            if (++ConsecutiveSuccess >= GameConfig.MAX_CONSECUTIVE_SUCCESS)
            {
                ConsecutiveSuccess = 0;
                Lives = Math.Min(Lives + 1, GameConfig.MAX_LIFE);
            }
        }

        /// <summary>
        /// A failure empties the gauge and takes a heart; losing the last one in Story+ is game over.
        /// </summary>
        public void ResetSucess()
        {
            ConsecutiveSuccess = 0;
            if (Lives > 0 && --Lives == 0 && Difficulty == Difficulty.Plus)
                ((PlayGameState)Application.GameState).OnGameOver();
        }

        public void Restart()
        {
            Lives = GameConfig.DEFAULT_LIFE;
            Points = 0;
            LivePoints = 0;
            ConsecutiveSuccess = 0;
            OnTrail = false;
            _playerInputBehavior.Reset();
        }
    }
}
