/*
 * Abstract scene marker that the ball must hit with a button each subclass supplies. When
 * submitted to the object manager, it registers with the MarkerManager and places a particle
 * trigger two units above itself. Every custom render pass checks the marker while the player is
 * enabled and the marker is unresolved. A press with the marker's box touching the ball's sphere
 * completes it, scored by the ball's distance from the center; a ball DeathZoneOffset past the
 * marker fails it. Either result fixes State until Reset, and blink timers give visual feedback.
 */
using System;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Particles;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;

using Indiefreaks.Xna.Core;
using PastRoller.Managers;

namespace PastRoller.SceneEntities
{
    [Serializable]
    [EditorCreatedObject]
    public abstract class Marker : SceneObject
    {
        /// <summary>
        /// None means unresolved; every other value stays until Reset, since CompleteMarker and
        /// FailMarker act only on None.
        /// </summary>
        public enum MarkerState
        {
            None = 0,
            Perfect = 1,
            Early = 2,
            Late = 3,
            Miss = 4
        }

        protected Indiefreaks.Xna.Rendering.Particles.ParticleTrigger _markerParticleTrigger;

        public abstract Indiefreaks.Xna.Input.Button GetInputButton();

        public MarkerState State { get; protected set; }
        /// <summary>
        /// Set by subclasses: PerfectPoints for a Perfect hit, AlmostPoints for Early or Late, and
        /// Margin as the half-width of the Perfect zone.
        /// </summary>
        public int PerfectPoints { get; protected set; }
        public int AlmostPoints { get; protected set; }
        public float Margin { get; protected set; }

        public Marker()
        {
            this._markerParticleTrigger = new ParticleTrigger();
            this._markerParticleTrigger.TransformMode = ParticleTransformMode.Scale;
            this._markerParticleTrigger.ParticlesPerSecond = 30;
            this._markerParticleTrigger.BoundingRadius = 3;
            this.State = MarkerState.None;

            this.UpdateType = UpdateType.Automatic;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            // This hook runs for every manager type; only submission to the object manager
            // registers the marker and its particles.
            if (manager.ManagerType == typeof(IObjectManager))
            {
                Application.SunBurn.GetManager<MarkerManager>(true).AddMarker(this);

                if (this._markerParticleTrigger != null)
                {
                    // The trigger sits 2 units above the marker's position at submission time.
                    this._markerParticleTrigger.World = Matrix.CreateTranslation(this.World.Translation + new Vector3(0f, 2f, 0f));
                    Application.SunBurn.ObjectManager.Submit(this._markerParticleTrigger);
                }
            }
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);

            if (manager.ManagerType == typeof(IObjectManager))
            {
                this._markerParticleTrigger = null;
            }
        }

        public void Reset()
        {
            this.State = MarkerState.None;
            // Blinking ends at Rendered, so Reset restores RenderedAndCastShadows and the particle
            // rate that TerminateParticles zeroed.
            this.Visibility = ObjectVisibility.RenderedAndCastShadows;
            this._markerParticleTrigger.ParticlesPerSecond = 30;
        }

        public override void RenderCustomPass(ISceneState scenestate)
        {
            if (((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.Enabled && this.State == MarkerState.None)
            {
                PlayerBall playerBall = ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).PlayerBall;
                // A press away from the box falls through to the miss check rather than failing
                // the marker.
                if (this.GetInputButton().IsPressed)
                {
                    if (this.WorldBoundingBox.Intersects(playerBall.WorldBoundingSphere))
                    {
                        this.CompleteMarker(playerBall.World.Translation);
                        return;
                    }
                }

                // This is a miss once the ball is DeathZoneOffset past the center: with center 10
                // and offset 2, the marker fails when the ball reaches x 12.
                if (this.WorldBoundingSphere.Center.X <= playerBall.World.Translation.X - playerBall.DeathZoneOffset)
                {
                    this.FailMarker();
                }
            }
        }

        public virtual void CompleteMarker(Vector3 position)
        {
            if (this.State == MarkerState.None)
            {
                // State must be set before ComputePoints, which reads it.
                this.UpdateState(position);
                int currentMarkerPoints = ComputePoints();
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.LivePoints = currentMarkerPoints;
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.AddLivePointsToPoints();
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.AddSucess();
                // Short 0.05 s blinks signal a hit; a miss uses 1.0 s on the marker and also
                // blinks the ball.
                this.BlinkMarker(0.05f);
                this.TerminateParticles();
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).ActivateFeed(this.State);
            }
        }

        public virtual void FailMarker()
        {
            if (this.State == MarkerState.None)
            {
                this.State = MarkerState.Miss;
                this.BlinkMarker(1.0f);
                this.BlinkPlayerBall(0.05f);
                this.TerminateParticles();
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.ResetSucess();
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).ActivateFeed(this.State);
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.LivePoints = 0;
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.OnTrail = false;
            }
        }

        protected void TerminateParticles()
        {
            // With no particle system attached there is no effect to stop; zeroing the emission
            // rate applies either way.
            if (this._markerParticleTrigger.ParticleSystem != null)
            {
                this._markerParticleTrigger.ParticleSystem.Effect.Terminate();
            }

            this._markerParticleTrigger.ParticlesPerSecond = 0;
        }

        /// <summary>
        /// This method calculates the marker's points
        /// </summary>
        /// <returns></returns>
        protected int ComputePoints()
        {
            int points = 0;

            // None and Miss fall to the default and score 0.
            switch (this.State)
            {
                case MarkerState.Perfect: points = this.PerfectPoints; break;
                case MarkerState.Early: case MarkerState.Late: points = this.AlmostPoints; break;
                default: points = 0; break;
            }

            return points;
        }

        /// <summary>
        /// This method updates the marker state based on the position of the player ball
        /// </summary>
        /// <param name="position"></param>
        protected void UpdateState(Vector3 position)
        {
            // A hit within Margin of the center is Perfect, e.g. with center 10 and Margin 1, 9 to
            // 11 is Perfect.
            float leftBounds, rightBounds;
            leftBounds = this.World.Translation.X - Margin;
            rightBounds = this.World.Translation.X + Margin;

            // The Perfect test runs first, so a hit exactly on a bound is Perfect: with center 10
            // and Margin 1, both 9 and 11 are Perfect, 8.5 is Early and 11.5 is Late.
            if (leftBounds <= position.X && position.X <= rightBounds)
            {
                this.State = MarkerState.Perfect;
            }
            else if (position.X <= leftBounds)
            {
                this.State = MarkerState.Early;
            }
            else
            {
                this.State = MarkerState.Late;
            }
        }

        protected void BlinkMarker(float elapsedTime)
        {
            // A repeating timer toggles the marker between shadowed and unshadowed every
            // elapsedTime seconds; a one-shot timer stops it after 0.4 s and leaves it Rendered.
            Timer blinkMarkerTimer = Timer.Create(elapsedTime, true, ToggleMarkerVisibility);

            Timer.Create(0.4f, false, (Timer tick) =>
            {
                blinkMarkerTimer.Stop();
                this.Visibility = ObjectVisibility.Rendered;
            });
        }

        protected void BlinkPlayerBall(float elapsedTime)
        {
            PlayerBall playerBall = ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).PlayerBall ;
            // Same pattern for the player ball, stopped after 0.5 s and left casting shadows
            // again.
            Timer blinkPlayerBallTimer = Timer.Create(elapsedTime, true, tick => playerBall.Visibility = (playerBall.Visibility == ObjectVisibility.Rendered) ? ObjectVisibility.RenderedAndCastShadows : ObjectVisibility.Rendered );

            Timer.Create(0.5f, false, tick =>
            {
                blinkPlayerBallTimer.Stop();
                playerBall.Visibility = ObjectVisibility.RenderedAndCastShadows;
            });
        }

        private void ToggleMarkerVisibility(Timer tick)
        {
            this.Visibility = this.Visibility == ObjectVisibility.Rendered ? ObjectVisibility.RenderedAndCastShadows : ObjectVisibility.Rendered;
        }
    }
}
