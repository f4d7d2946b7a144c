/*
 * A marker subclass for the high jump. Its constructor takes the perfect points, almost points and
 * margin from the high-jump entries of MarkerConfig and sets the marker's particle trigger to
 * system index 4. It reports the Y button as its input.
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
	public class HightJumpMarker : Marker
	{
		public HightJumpMarker()
		{
			PerfectPoints = MarkerConfig.HightJumpPerfectPoints;
			AlmostPoints = MarkerConfig.HightJumpAlmostPoints;
			Margin = MarkerConfig.HightJumpMargin;
			_markerParticleTrigger.ParticleSystemIndex = 4;
		}

		public override Indiefreaks.Xna.Input.Button GetInputButton(){ return GameApplication.PlayerInput.Buttons.Y; }
	}
}
