/*
 * Start marker variant that takes its scoring values and margin from MarkerConfig's expand
 * settings and uses particle system index 2.
 */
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
	[Serializable]
	[EditorCreatedObject]
	public class StartExpandMarker : StartMarker
	{
		public StartExpandMarker() : base()
		{
			PerfectPoints = MarkerConfig.ExpandPerfectPoints;
            AlmostPoints = MarkerConfig.ExpandAlmostPoints;

            Margin = MarkerConfig.ExpandMargin;

			PointsPerSecond = MarkerConfig.ExpandPointsPerSecond;

            _markerParticleTrigger.ParticleSystemIndex = 2;
		}

		/// <summary>
		/// StartMarker reads this button in two places: holding B while the marker touches the ball
		/// completes it, and releasing B ends the trail streak.
		/// </summary>
		public override Button GetInputButton()
		{
			return GameApplication.PlayerInput.Buttons.B;
		}
	}
}
