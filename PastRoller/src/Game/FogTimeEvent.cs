/*
 * Drives the active camera's fog over a time span by setting the fog enabled flag and color and
 * moving the fog start and end distances linearly from their From values to their To values. The
 * first OnProcess call on any instance copies the camera's fog settings into a static snapshot
 * shared by all FogTimeEvent instances. Reset writes that snapshot back, so every reset returns to
 * the fog that was in place before the first event ran.
 */
namespace PastRoller.Game
{
    using Indiefreaks.Xna.Core;
    using Indiefreaks.Xna.Rendering.Camera;
    using Indiefreaks.Xna.Logic;
    using Indiefreaks.Xna.Rendering;
    using PastRoller.SceneEntities;
    using SynapseGaming.LightingSystem.Core;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Graphics;
    using PastRoller.Managers;

    public class FogTimeEvent : TimeEvent
    {
        public bool Enabled { get; set; }
        public Vector3 Color { get; set; }
        public float FromStartDistance { get; set; }
        public float FromEndDistance { get; set; }
        public float ToStartDistance { get; set; }
        public float ToEndDistance { get; set; }

        /// <summary>
        /// Static, so it is filled once by whichever instance processes first and is not refreshed
        /// afterwards.
        /// </summary>
        private static SceneEnvironment _originalSceneEnvironment;
        private SceneEnvironment _sceneEnvironment;

        public FogTimeEvent(float startTime, float endTime, bool enabled, Vector3 color, float fromStartDistance, float fromEndDistance, float toStartDistance, float toEndDistance)
            : base(startTime, endTime)
        {
            Enabled = enabled;
            // Color is given in 0–255 per channel and stored in 0–1, e.g. (128, 128, 255) becomes
            // about (0.5, 0.5, 1).
            Color = color / 255f;
            FromStartDistance = fromStartDistance;
            FromEndDistance = fromEndDistance;
            ToStartDistance = toStartDistance;
            ToEndDistance = toEndDistance;
        }

        public override void OnProcess(GameTime gameTime)
        {
            if (_sceneEnvironment == null)
            {
                _sceneEnvironment = Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneEnvironment;
            }

            if (_originalSceneEnvironment == null)
            {
                _originalSceneEnvironment = new SceneEnvironment();

                _originalSceneEnvironment.FogEnabled = _sceneEnvironment.FogEnabled;
                _originalSceneEnvironment.FogColor = _sceneEnvironment.FogColor;
                _originalSceneEnvironment.FogStartDistance = _sceneEnvironment.FogStartDistance;
                _originalSceneEnvironment.FogEndDistance = _sceneEnvironment.FogEndDistance;
            }

            var elapsed = (float)gameTime.TotalGameTime.TotalSeconds - StartTime;
            var duration = EndTime - StartTime;
            // Fraction of the span elapsed, e.g. with StartTime 10, EndTime 20 and a game time of
            // 15 s, p is 0.5, so a start distance going from 100 to 200 is set to 150. p is not
            // clamped, so it stays within 0..1 only while the game time lies inside the span.
            var p = elapsed / duration;

            _sceneEnvironment.FogEnabled = Enabled;
            _sceneEnvironment.FogColor = Color;
            _sceneEnvironment.FogStartDistance = FromStartDistance + (ToStartDistance - FromStartDistance) * p;
            _sceneEnvironment.FogEndDistance = FromEndDistance + (ToEndDistance - FromEndDistance) * p;

            Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneEnvironment = _sceneEnvironment;
        }

        public override void Reset()
        {
            base.Reset();

            // Both stay null until OnProcess has run, and until then there is nothing to restore.
            if (_originalSceneEnvironment != null && _sceneEnvironment != null)
            {
                _sceneEnvironment.FogEnabled = _originalSceneEnvironment.FogEnabled;
                _sceneEnvironment.FogColor = _originalSceneEnvironment.FogColor;
                _sceneEnvironment.FogStartDistance = _originalSceneEnvironment.FogStartDistance;
                _sceneEnvironment.FogEndDistance = _originalSceneEnvironment.FogEndDistance;

                Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneEnvironment = _sceneEnvironment;
            }
        }
    }
}
