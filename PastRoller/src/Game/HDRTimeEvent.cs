/*
 * Blends the active camera's HDR scene environment from a set of "From" values to a set of "To"
 * values across the event's time window, and puts the first captured settings back on Reset. On
 * its first OnProcess call an instance caches the active camera's SceneEnvironment object, and the
 * first instance of any to process also copies that environment's HDR values into a snapshot
 * shared by the whole class. Each OnProcess call turns game time into a fraction of the window,
 * writes the blended values into the cached environment and assigns it back to the active camera.
 * Reset copies the snapshot over the cached environment, so OnProcess must have run at least once
 * for Reset to do anything.
 */
namespace PastRoller.Game
{
    using Indiefreaks.Xna.Core;
    using Indiefreaks.Xna.Rendering.Camera;
    using Managers;
    using Microsoft.Xna.Framework;
    using SynapseGaming.LightingSystem.Core;

    public class HDRTimeEvent : TimeEvent
    {
        /// <summary>
        /// Static, so one snapshot serves every HDRTimeEvent: it is taken by whichever instance
        /// processes first and is not cleared in this class, so later events restore to the values
        /// seen at that first moment, not to their own starting values.
        /// </summary>
        private static SceneEnvironment _originalSceneEnvironment;
        /// <summary>
        /// Per-instance reference to the camera's environment object, fetched on the first
        /// OnProcess and reused afterwards; the values are written into this object itself.
        /// </summary>
        private SceneEnvironment _sceneEnvironment;

        public bool Enabled { get; set; }
        public float FromBloomAmount { get; set; }
        public float FromBloomThreshold { get; set; }
        public float FromExposureAmount { get; set; }
        public float FromHDRTransitionMax { get; set; }
        public float FromHDRTransitionMin { get; set; }
        public float FromTransitionTime { get; set; }
        public float FromSaturationAmount { get; set; }
        public float FromDarkenAmount { get; set; }
        public float FromCinematicAmount { get; set; }
        public float ToBloomAmount { get; set; }
        public float ToBloomThreshold { get; set; }
        public float ToExposureAmount { get; set; }
        public float ToHDRTransitionMax { get; set; }
        public float ToHDRTransitionMin { get; set; }
        public float ToTransitionTime { get; set; }
        public float ToSaturationAmount { get; set; }
        public float ToDarkenAmount { get; set; }
        public float ToCinematicAmount { get; set; }

        public HDRTimeEvent(
            float startTime,
            float endTime,
            bool enabled,
            float fromBloomAmount,
            float fromBloomThreshold,
            float fromExposureAmount,
            float fromHDRTransitionMax,
            float fromHDRTransitionMin,
            float fromTransitionTime,
            float fromSaturationAmount,
            float fromDarkenAmount,
            float fromCinematicAmount,
            float toBloomAmount,
            float toBloomThreshold,
            float toExposureAmount,
            float toHDRTransitionMax,
            float toHDRTransitionMin,
            float toTransitionTime,
            float toSaturationAmount,
            float toDarkenAmount,
            float toCinematicAmount
            )
            :
                base(startTime, endTime)
        {
            Enabled = enabled;
            FromBloomAmount = fromBloomAmount;
            FromBloomThreshold = fromBloomThreshold;
            FromExposureAmount = fromExposureAmount;
            FromHDRTransitionMax = fromHDRTransitionMax;
            FromHDRTransitionMin = fromHDRTransitionMin;
            FromTransitionTime = fromTransitionTime;
            FromSaturationAmount = fromSaturationAmount;
            FromDarkenAmount = fromDarkenAmount;
            FromCinematicAmount = fromCinematicAmount;
            ToBloomAmount = toBloomAmount;
            ToBloomThreshold = toBloomThreshold;
            ToExposureAmount = toExposureAmount;
            ToHDRTransitionMax = toHDRTransitionMax;
            ToHDRTransitionMin = toHDRTransitionMin;
            ToTransitionTime = toTransitionTime;
            ToSaturationAmount = toSaturationAmount;
            ToDarkenAmount = toDarkenAmount;
            ToCinematicAmount = toCinematicAmount;
        }

        public override void OnProcess(GameTime gameTime)
        {
            if (_sceneEnvironment == null)
            {
                _sceneEnvironment = Application.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment;
            }
            if (_originalSceneEnvironment == null)
            {
                // A new SceneEnvironment holding only the HDR fields that OnProcess overwrites, so
                // Reset can restore exactly those.
                _originalSceneEnvironment = new SceneEnvironment
                                                {
                                                    DynamicRangeEnabled = _sceneEnvironment.DynamicRangeEnabled,
                                                    BloomAmount = _sceneEnvironment.BloomAmount,
                                                    BloomThreshold = _sceneEnvironment.BloomThreshold,
                                                    ExposureAmount = _sceneEnvironment.ExposureAmount,
                                                    DynamicRangeTransitionMaxScale = _sceneEnvironment.DynamicRangeTransitionMaxScale,
                                                    DynamicRangeTransitionMinScale = _sceneEnvironment.DynamicRangeTransitionMinScale,
                                                    DynamicRangeTransitionTime = _sceneEnvironment.DynamicRangeTransitionTime,
                                                    DynamicRangeSaturationAmount = _sceneEnvironment.DynamicRangeSaturationAmount,
                                                    DynamicRangeDarkenAmount = _sceneEnvironment.DynamicRangeDarkenAmount,
                                                    DynamicRangeCinematicAmount = _sceneEnvironment.DynamicRangeCinematicAmount
                                                };
            }
            // StartTime and EndTime are compared against total game time in seconds, so they are
            // absolute times, not offsets.
            float timeElapsedSinceStart = (float)gameTime.TotalGameTime.TotalSeconds - StartTime;
            float totalDuration = EndTime - StartTime;
            // Fraction of the window elapsed, e.g. StartTime 10, EndTime 14, game time 11 gives 1
            // / 4 = 0.25. Nothing here limits it to 0..1; it stays there only while game time lies
            // inside the window, and EndTime must be greater than StartTime for a finite value.
            float sampler = timeElapsedSinceStart / totalDuration;

            // The on/off flag is set straight from Enabled rather than blended.
            _sceneEnvironment.DynamicRangeEnabled = Enabled;
            // Linear blend: with the 0.25 above, bloom from 0 to 2 gives 0 + (2 - 0) * 0.25 = 0.5.
            // The same formula is used for each blended field below.
            _sceneEnvironment.BloomAmount = FromBloomAmount + (ToBloomAmount - FromBloomAmount) * sampler;
            _sceneEnvironment.BloomThreshold = FromBloomThreshold + (ToBloomThreshold - FromBloomThreshold) * sampler;
            _sceneEnvironment.ExposureAmount = FromExposureAmount + (ToExposureAmount - FromExposureAmount) * sampler;
            _sceneEnvironment.DynamicRangeTransitionMaxScale = FromHDRTransitionMax + (ToHDRTransitionMax - FromHDRTransitionMax) * sampler;
            _sceneEnvironment.DynamicRangeTransitionMinScale = FromHDRTransitionMin + (ToHDRTransitionMin - FromHDRTransitionMin) * sampler;
            _sceneEnvironment.DynamicRangeTransitionTime = FromTransitionTime + (ToTransitionTime - FromTransitionTime) * sampler;
            _sceneEnvironment.DynamicRangeSaturationAmount = FromSaturationAmount + (ToSaturationAmount - FromSaturationAmount) * sampler;
            _sceneEnvironment.DynamicRangeDarkenAmount = FromDarkenAmount + (ToDarkenAmount - FromDarkenAmount) * sampler;
            _sceneEnvironment.DynamicRangeCinematicAmount = FromCinematicAmount + (ToCinematicAmount - FromCinematicAmount) * sampler;
            
            // Assigned back to whichever camera is active now, which may differ from the camera
            // the environment was first taken from.
            Application.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment = _sceneEnvironment;
        }

        public override void Reset()
        {
            base.Reset();
            // Both references are set only after this instance has processed once; an event that
            // never ran leaves the scene untouched.
            if (_originalSceneEnvironment != null && _sceneEnvironment != null)
            {
                _sceneEnvironment.DynamicRangeEnabled = _originalSceneEnvironment.DynamicRangeEnabled;
                _sceneEnvironment.BloomAmount = _originalSceneEnvironment.BloomAmount;
                _sceneEnvironment.BloomThreshold = _originalSceneEnvironment.BloomThreshold;
                _sceneEnvironment.ExposureAmount = _originalSceneEnvironment.ExposureAmount;
                _sceneEnvironment.DynamicRangeTransitionMaxScale = _originalSceneEnvironment.DynamicRangeTransitionMaxScale;
                _sceneEnvironment.DynamicRangeTransitionMinScale = _originalSceneEnvironment.DynamicRangeTransitionMinScale;
                _sceneEnvironment.DynamicRangeTransitionTime = _originalSceneEnvironment.DynamicRangeTransitionTime;
                _sceneEnvironment.DynamicRangeSaturationAmount = _originalSceneEnvironment.DynamicRangeSaturationAmount;
                _sceneEnvironment.DynamicRangeDarkenAmount = _originalSceneEnvironment.DynamicRangeDarkenAmount;
                _sceneEnvironment.DynamicRangeCinematicAmount = _originalSceneEnvironment.DynamicRangeCinematicAmount;
                Application.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment = _sceneEnvironment;
            }
        }
    }
}
