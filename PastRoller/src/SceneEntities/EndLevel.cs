using System;
using System.Linq;

using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Camera;

using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;

using PastRoller.Managers;

namespace PastRoller.SceneEntities
{
    /// <summary>
    /// Level-end marker placed in the editor; it releases the chase camera as the ball gets near
    /// and ends the level on contact.
    /// </summary>
    [Serializable, EditorCreatedObject]
    public class EndLevel : SceneObject
    {
        
        /// <summary>
        /// Invoked from the base constructor, sets the update and collision types
        /// </summary>
        protected override void Init( string name, bool infinitebounds )
        {
            base.Init( name, infinitebounds );
            this.UpdateType = UpdateType.RenderObject;
            this.CollisionType = CollisionType.None;
        }



        /// <summary>
        /// This is called from the UpdateScene call of the assigned scene
        /// It is recommended to have any updatable script invoke the engine
        /// Update stack method before updating its own components.
        /// </summary>
        public override void Update( GameTime gametime )
        {
            base.Update( gametime );
            // Settings are applied again every frame so this object always stays a non-colliding
            // render object.
            this.UpdateType = UpdateType.RenderObject;
            this.CollisionType = CollisionType.None;
        }

        /// <summary>
        /// The checks run in the render pass, so they happen only while this object is being
        /// rendered.
        /// </summary>
        public override void RenderCustomPass( ISceneState scenestate )
        {
            if ( ( (PlayGameState)Application.GameState ).GameStarted )
            {
                PlayerBall player = ((PlayGameState)Application.GameState).PlayerBall;
                // Once the ball is within 60 units short of the marker on X, the camera stops
                // following it and the ball rolls out of view.
                if (this.WorldBoundingSphere.Center.X <= player.World.Translation.X + 60) {
                    ChaseCamera3D camera = Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera as ChaseCamera3D;
                    if (camera != null)
                    {
                        camera.TargetEntity = null;
                    }
                }
                // Nothing here stops this from firing, so OnEndLevel is called on every rendered
                // frame while the ball overlaps the marker.
                if ( this.WorldBoundingBox.Intersects( player.WorldBoundingSphere ) )
                {
                    ( ((PlayGameState)Application.GameState) ).OnEndLevel( );
                }
            }
        }
    }
}
