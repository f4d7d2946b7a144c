// Stand-in for the ProjectMercury particle library: an effect with its emitters and their colour
// ranges; values are kept, nothing is simulated or drawn.
using System.Collections.Generic;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    public struct Range
    {
        public Range(float min, float max)
        {
            Min = min;
            Max = max;
        }

        public float Min;
        public float Max;
    }

    public struct ColourRange
    {
        public Range Red;
        public Range Green;
        public Range Blue;
    }

    // Made with one default emitter.
    public class ParticleEffect
    {
        public List<Emitter> Emitters { get; } = new List<Emitter> { new Emitter() };
        public float BoundingRadius { get; set; }

        public void Terminate()
        {
        }
    }
}

namespace ProjectMercury.Emitters
{
    public class Emitter
    {
        public ColourRange ReleaseColour { get; set; }
    }
}
