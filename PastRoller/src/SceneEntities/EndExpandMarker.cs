/*
 * An end marker variant that uses MarkerConfig's expand points and margin, particle system index
 * 2, and the B button as its input.
 */
using System;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using Microsoft.Xna.Framework.Content;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;

namespace PastRoller.SceneEntities
{
    [Serializable]
    [EditorCreatedObject]
    public class EndExpandMarker : EndMarker
    {
        public EndExpandMarker()
          : base()
        {
            PerfectPoints = MarkerConfig.ExpandPerfectPoints;
            AlmostPoints = MarkerConfig.ExpandAlmostPoints;
            Margin = MarkerConfig.ExpandMargin;
            _markerParticleTrigger.ParticleSystemIndex = 2;
        }

        public override Button GetInputButton()
        {
            // Reads the shared GameApplication.PlayerInput, so that must be assigned before the
            // marker checks input.
            return GameApplication.PlayerInput.Buttons.B;
        }

    }
}
