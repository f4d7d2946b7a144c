/*
 * Marker variant that takes its points and margin from the jump settings in MarkerConfig, uses
 * particle system 1 and answers to the A button.
 */
using System;

using Indiefreaks.Xna.Input;

using SynapseGaming.LightingSystem.Editor;

namespace PastRoller.SceneEntities
{
	[Serializable]
    [EditorCreatedObject]
    public class JumpMarker : Marker
    {	
    	public JumpMarker() : base()
    	{	
			PerfectPoints = MarkerConfig.JumpPerfectPoints;
			AlmostPoints = MarkerConfig.JumpAlmostPoints;
			
			Margin = MarkerConfig.JumpMargin;
			
			_markerParticleTrigger.ParticleSystemIndex = 1;
    	}
    	
    	public override Button GetInputButton()
    	{
    		return GameApplication.PlayerInput.Buttons.A;
    	}
    }
}
