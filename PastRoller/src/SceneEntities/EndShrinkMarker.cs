/*
 * End marker variant that takes its points and margin from the shrink settings in MarkerConfig,
 * uses particle system 3 and answers to the X button.
 */
using System;

using Indiefreaks.Xna.Input;

using SynapseGaming.LightingSystem.Editor;

namespace PastRoller.SceneEntities
{
	[Serializable]
    [EditorCreatedObject]
    public class EndShrinkMarker : EndMarker
    {	
    	public EndShrinkMarker() : base()
    	{	
			PerfectPoints = MarkerConfig.ShrinkPerfectPoints;
			AlmostPoints = MarkerConfig.ShrinkAlmostPoints;
			
			Margin = MarkerConfig.ShrinkMargin;
			
			_markerParticleTrigger.ParticleSystemIndex = 3;
    	}
    	
    	public override Button GetInputButton()
    	{
    		return GameApplication.PlayerInput.Buttons.X;
    	}
    }
}
