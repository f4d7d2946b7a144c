// Stand-in for the SunBurn engine's scenes, content types and preferences: hand-built scenes,
// the scene environment and content repository read from XML, and the system preferences.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public interface ISceneEntityGroup
    {
        IList<ISceneEntity> Entities { get; }
    }

    public interface IScene
    {
        IList<ISceneEntityGroup> EntityGroups { get; }
        void Clear();
    }

    public class SceneEntityGroup : ISceneEntityGroup
    {
        public IList<ISceneEntity> Entities { get; } = new List<ISceneEntity>();
    }

    public class Scene : IScene
    {
        public IList<ISceneEntityGroup> EntityGroups { get; } = new List<ISceneEntityGroup>();

        public void Clear()
        {
            EntityGroups.Clear();
        }
    }

    public class SceneEnvironment
    {
        [ContentSerializer(Optional = true)] public float VisibleDistance { get; set; } = 1000f;
        [ContentSerializer(Optional = true)] public bool FogEnabled { get; set; }
        [ContentSerializer(Optional = true)] public Vector3 FogColor { get; set; }
        [ContentSerializer(Optional = true)] public float FogStartDistance { get; set; }
        [ContentSerializer(Optional = true)] public float FogEndDistance { get; set; }
        [ContentSerializer(Optional = true)] public bool DynamicRangeEnabled { get; set; }
        [ContentSerializer(Optional = true)] public float BloomAmount { get; set; }
        [ContentSerializer(Optional = true)] public float BloomThreshold { get; set; }
        [ContentSerializer(Optional = true)] public float ExposureAmount { get; set; }
        [ContentSerializer(Optional = true)] public float DynamicRangeTransitionMaxScale { get; set; }
        [ContentSerializer(Optional = true)] public float DynamicRangeTransitionMinScale { get; set; }
        [ContentSerializer(Optional = true)] public float DynamicRangeTransitionTime { get; set; }
        [ContentSerializer(Optional = true)] public float DynamicRangeSaturationAmount { get; set; }
        [ContentSerializer(Optional = true)] public float DynamicRangeDarkenAmount { get; set; }
        [ContentSerializer(Optional = true)] public float DynamicRangeCinematicAmount { get; set; }
    }

    public class ContentRepository
    {
        public void Dispose() { }
        public void Clear() { }
    }

    public enum DetailPreference
    {
        Off,
        Low,
        Medium,
        High
    }

    public enum SamplingPreference
    {
        Point,
        Bilinear,
        Trilinear,
        Anisotropic
    }

    public static class SunBurnSystemPreferences
    {
        public static DetailPreference EffectDetail { get; set; }
        public static DetailPreference LightingDetail { get; set; }
        public static int MaxAnisotropy { get; set; }
        public static DetailPreference PostProcessingDetail { get; set; }
        public static DetailPreference ShadowDetail { get; set; }
        public static float ShadowQuality { get; set; }
        public static SamplingPreference TextureSampling { get; set; }
    }
}
