using System;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using PastRoller;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using PastRoller.SceneEntities;

namespace PastRoller.SceneEntities
{
	/// <summary>
	/// Base for markers the player must hold a button through; holding keeps the streak and earns
	/// PointsPerSecond while OnTrail stays true.
	/// </summary>
	[Serializable]
	public abstract class StartMarker : Marker
	{
        public StartMarker () { }

        /// <summary>
        /// The start marker whose trail the player is on; only it earns live points.
        /// </summary>
        private static StartMarker _trailMarker;

        /// <summary>
        /// The part of a live point earned but not yet counted, carried to the next frame.
        /// </summary>
        private float _livePointsFraction;

        public int PointsPerSecond                  
        { 
            get;
            protected set;
        }

        public override void RenderCustomPass(ISceneState scenestate)
        {
            PlayGameState gameState = (PlayGameState)Application.GameState;

            // If the player is in game
            if (gameState.Player.Enabled)
            {
                // and we didn't try this marker before
                if (State == MarkerState.None)
                {
                    // fetch the player ball
                    PlayerBall playerBall = gameState.PlayerBall;
                    
					//Get the input button
					Button currentButton  = GetInputButton();
					
					// The hit test only runs while the button is held, so a ball crossing with the
					// button up can still fail the marker below.
					if(currentButton.IsDown)
					{
						if (WorldBoundingBox.Intersects(playerBall.WorldBoundingSphere))
						{
							CompleteMarker(playerBall.World.Translation);
							// Returning here skips the death-zone check, so a marker is never
							// completed and failed in the same pass.
							return;
						}
					}

                    // The marker fails once the ball is DeathZoneOffset past its centre on X while
                    // it is still pending (None).
                    if (WorldBoundingSphere.Center.X <= playerBall.World.Translation.X - playerBall.DeathZoneOffset)
                        FailMarker();
                }
            }
        }

        /// <summary>
        /// The pending (None) check makes a second call a no-op, so points and successes are counted once
        /// per marker.
        /// </summary>
        public override void CompleteMarker(Vector3 position)
        {
            // if we didn't try this marker before
            if (State == MarkerState.None)
            {
                PlayGameState gameState = (PlayGameState)Application.GameState;

                UpdateState(position);
                int pointsEarned = ComputePoints();
                // This assignment replaces any LivePoints left from an earlier streak rather than
                // adding to them.
                gameState.Player.LivePoints = pointsEarned;

                gameState.Player.AddSucess();

                BlinkMarker(0.05f);
                TerminateParticles();

                gameState.ActivateFeed(State);


                // if we successfully complete the start marker, the ball should be within its pivot pipe
                gameState.Player.OnTrail = true;
                _trailMarker = this;
            }
        }

        /// <summary>
        /// Returns whole points and keeps the fraction for the next call, so short frames add up:
        /// 50 points per second over 0.016 s is 0.8, which counts once the fractions reach 1.
        /// </summary>
        public int ComputeLivePoints(float duration)
        {
            float livePoints = PointsPerSecond * duration + _livePointsFraction;
            _livePointsFraction = livePoints - (int)livePoints;

            return (int)livePoints;
        }

        public override void Update(GameTime gametime)
        {
            base.Update(gametime);

            PlayGameState gameState = (PlayGameState)Application.GameState;

            // As long as the player is in game and has been correctly activated
            if (gameState.Player.Enabled && gameState.Player.OnTrail && _trailMarker == this)
            {
				Button currentButton  = GetInputButton();
				
                // On release the streak ends and no points are added for this frame, so
                // LivePoints stays at zero after a reset.
                if (currentButton.IsReleased)
                {
                    gameState.Player.OnTrail = false;
                    gameState.Player.LivePoints = 0;

					gameState.Player.ResetSucess();
                    return;
                }

                // Only the marker that started the trail adds its share per frame while OnTrail
                // is true.
                int pointsEarned = ComputeLivePoints((float)gametime.ElapsedGameTime.TotalSeconds);
                gameState.Player.LivePoints += pointsEarned;
            }
        }
	}
}
