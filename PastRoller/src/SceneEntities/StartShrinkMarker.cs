/*
 * A start marker for shrinking. Its constructor takes the perfect points, almost points, margin
 * and points per second from the shrink entries of MarkerConfig and sets its particle trigger to
 * system index 3. It reports the X button as its input.
 */
using System;
using Indiefreaks.Xna.Core;
using PastRoller.SceneEntities;
using Indiefreaks.Xna.Rendering.Particles;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Editor;
using ProjectMercury;

namespace PastRoller.SceneEntities
{
	[Serializable]
	[EditorCreatedObject]
	public class StartShrinkMarker : StartMarker
	{
		public StartShrinkMarker()
		{
			PerfectPoints = MarkerConfig.ShrinkPerfectPoints;
			AlmostPoints = MarkerConfig.ShrinkAlmostPoints;
			Margin = MarkerConfig.ShrinkMargin;
			PointsPerSecond = MarkerConfig.ShrinkPointsPerSecond;
			_markerParticleTrigger.ParticleSystemIndex = 3;
		}

		public override Indiefreaks.Xna.Input.Button GetInputButton() { return GameApplication.PlayerInput.Buttons.X; }
	}
}
