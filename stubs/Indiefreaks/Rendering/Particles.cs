// Stand-in for the Indiefreaks framework's particle systems: the manager keeps the submitted
// systems, a trigger entity finds its system by index. Values are kept, nothing is simulated.
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using ProjectMercury;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Rendering.Particles
{
    public enum ParticleTransformMode
    {
        None,
        Scale
    }

    // No effect file is loaded: the effect is ProjectMercury's default one.
    public class ParticleSystem
    {
        public ParticleSystem(string path)
        {
            Effect = new ParticleEffect();
        }

        public ParticleEffect Effect { get; private set; }
    }

    public class ParticleSystemManager : BaseManager
    {
        public ParticleSystemManager(SceneInterface sceneInterface) : base(sceneInterface) { }

        public List<ParticleSystem> ParticleSystems { get; } = new List<ParticleSystem>();

        public void SubmitParticleSystem(ParticleSystem particleSystem)
        {
            ParticleSystems.Add(particleSystem);
        }

        public override void Clear()
        {
            ParticleSystems.Clear();
        }
    }

    public class ParticleTrigger : SceneEntity
    {
        public ParticleTransformMode TransformMode { get; set; }
        public float ParticlesPerSecond { get; set; }
        public float BoundingRadius { get; set; }
        public int ParticleSystemIndex { get; set; }

        // The system submitted at ParticleSystemIndex, null when there is none.
        public ParticleSystem ParticleSystem
        {
            get
            {
                ParticleSystemManager manager = Application.SunBurn == null ? null : Application.SunBurn.GetManager<ParticleSystemManager>(false);
                return manager != null && ParticleSystemIndex >= 0 && ParticleSystemIndex < manager.ParticleSystems.Count ? manager.ParticleSystems[ParticleSystemIndex] : null;
            }
        }
    }
}
