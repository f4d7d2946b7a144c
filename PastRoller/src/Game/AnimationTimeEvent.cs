/*
 * Plays a named animation on a scene object once this timed event is processed. The first
 * OnProcess call that finds both the object and its animation component caches the component,
 * starts the animation from time zero, and applies the loop flag and the game's speed-up factor.
 * Reset clears that cache, so the next processing looks the object up again and restarts the
 * animation.
 */
using System;
using Microsoft.Xna.Framework;
using PastRoller.SceneEntities;
using SynapseGaming.LightingSystem.Rendering;
using sgMotionPlugin;
using PastRoller.Managers;

namespace PastRoller.Game
{
	public class AnimationTimeEvent : TimeEvent
	{
		private sgMotionAnimationComponent _animationComponent;
		private string _animationObjectName;
		public string _animationName;
		public bool _loop;
		
		public AnimationTimeEvent(float startTime, float endTime, string animationObjectName, string animationName, bool loop )
			: base( startTime, endTime )
		{
			_animationObjectName = animationObjectName;
			_animationName = animationName;
			_loop = loop;
		}
		
		public override void OnProcess( GameTime gameTime )
		{
			// A null cache means the animation has not started yet, so the lookup repeats on every
			// call until the object and its component both exist.
			if(_animationComponent == null)
			{
				var so = Indiefreaks.Xna.Core.Application.SunBurn.ObjectManager.Find<SceneObject>(_animationObjectName, true);
				if(so != null)
				{
					_animationComponent = so.Components.GetComponent<sgMotionAnimationComponent>(false);
					if(_animationComponent != null)
					{
						_animationComponent.SwitchToAnimation(_animationName, System.TimeSpan.FromSeconds(0));
						_animationComponent.AnimationController.LoopEnabled = _loop;
						_animationComponent.AnimationController.Speed = ((PlayGameState)Indiefreaks.Xna.Core.Application.GameState).SpeedUp;
					}
				}
			}
		}
		
		public override void Reset()
		{
			base.Reset();
			if(_animationComponent != null)
			{
				// Clearing the cache lets a reused event replay the animation from the start.
				_animationComponent = null;
			}
		}
	}
}
