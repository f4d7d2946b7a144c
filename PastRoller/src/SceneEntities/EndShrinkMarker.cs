using System;

using Indiefreaks.Xna.Input;

using SynapseGaming.LightingSystem.Editor;

namespace PastRoller.SceneEntities
{
	/// <summary>
	/// End-of-level marker bound to the X button. Hits earn 100 points for perfect and 50 for
	/// almost, and it uses particle system 3.
	/// </summary>
	[Serializable]
    [EditorCreatedObject]
    public class EndShrinkMarker : EndMarker
    {	
    	public EndShrinkMarker() : base()
    	{	
			PerfectPoints = 100;
			AlmostPoints = 50;
			
			Margin = 0.75f;
			
			_markerParticleTrigger.ParticleSystemIndex = 3;
    	}
    	
    	public override Button GetInputButton()
    	{
    		return GameApplication.PlayerInput.Buttons.X;
    	}
    }
}
