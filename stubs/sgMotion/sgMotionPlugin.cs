// Stand-in for the sgMotion animation plug-in: the plug-in class and an animation component that
// keeps the current animation and advances its time by the controller's speed; nothing is skinned.
using System;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

namespace sgMotionPlugin
{
    public class sgMotionPlugin
    {
    }

    public class AnimationController
    {
        public string AnimationName { get; internal set; }
        public TimeSpan Time { get; internal set; }
        public bool LoopEnabled { get; set; } = true;
        public float Speed { get; set; } = 1f;
    }

    public class sgMotionAnimationComponent : BaseComponentManualSerialization<SceneObject>
    {
        public AnimationController AnimationController { get; } = new AnimationController();

        public void SwitchToAnimation(string animationName, TimeSpan blendTime)
        {
            AnimationController.AnimationName = animationName;
            AnimationController.Time = TimeSpan.Zero;
        }

        public override void OnUpdate(GameTime gameTime)
        {
            if (AnimationController.AnimationName != null)
            {
                AnimationController.Time += TimeSpan.FromTicks((long)(gameTime.ElapsedGameTime.Ticks * AnimationController.Speed));
            }
        }
    }
}
