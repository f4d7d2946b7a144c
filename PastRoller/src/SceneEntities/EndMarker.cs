/*
 * Marker variant resolved by holding its button rather than pressing it, and only while the player
 * is on a trail. A hit always counts as Perfect: CompleteMarker skips Marker's position check and
 * point computation. It adds the player's current live points, records a success, blinks, stops
 * the marker's particles and takes the player off the trail. Misses use the inherited FailMarker.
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
    public abstract class EndMarker : Marker
    {
        public EndMarker()
        {

        }

        public override void RenderCustomPass(ISceneState scenestate)
        {
            if (((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.Enabled && this.State == MarkerState.None && ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.OnTrail)
            {
                PlayerBall playerBall = ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).PlayerBall;
                // IsDown holds on every frame the button is down, so holding it while the ball
                // crosses the marker's box completes the marker.
                if (this.GetInputButton().IsDown)
                {
                    if (this.WorldBoundingBox.Intersects(playerBall.WorldBoundingSphere))
                    {
                        this.CompleteMarker(playerBall.World.Translation);
                        return;
                    }
                }

                if (this.WorldBoundingSphere.Center.X <= playerBall.World.Translation.X - playerBall.DeathZoneOffset)
                {
                    this.FailMarker();
                }
            }
        }

        public override void CompleteMarker(Vector3 position)
        {
            // Unlike Marker.CompleteMarker, this path makes no ActivateFeed call.
            if (this.State == MarkerState.None)
            {
                this.State = MarkerState.Perfect;
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.AddLivePointsToPoints();
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.AddSucess();
                this.BlinkMarker(0.05f);
                this.TerminateParticles();
                ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).Player.OnTrail = false;
            }
        }
    }

}
