/*
 * Defines the time-event data family: an abstract base holding only a start time, and subclasses
 * for control actions, HDR post-processing, fog and animation playback. All are bare public fields
 * with no logic, so ordering and interpretation rest with the code that reads them.
 */
using Microsoft.Xna.Framework;

namespace PastRollerSharedContent
{
    //BASE EVENT
    public abstract class TimeEvent
    {
        /// <summary>
        /// Inherited by every event type in these files; the base is abstract, so only concrete
        /// event kinds can be created.
        /// </summary>
        public float startTime;
    }

    //CONTROL EVENT
    public class ControlEvent : TimeEvent
    {
        public float duration;

        public string action;
    }

    //HDR EVENT
    public class HDREvent : TimeEvent
    {
        public float duration;

        public bool enabled;

        /// <summary>
        /// Each setting comes as a from/to pair: the nine from fields mirror the nine to fields by
        /// name.
        /// </summary>
        public float fromBloomAmount;
        public float fromBloomThreshold;
        public float fromExposureAmount;
        public float fromHDRTransitionMax;
        public float fromHDRTransitionMin;
        public float fromTransitionTime;
        public float fromSaturationAmount;
        public float fromDarkenAmount;
        public float fromCinematicAmount;

        public float toBloomAmount;
        public float toBloomThreshold;
        public float toExposureAmount;
        public float toHDRTransitionMax;
        public float toHDRTransitionMin;
        public float toTransitionTime;
        public float toSaturationAmount;
        public float toDarkenAmount;
        public float toCinematicAmount;
    }

    //FOG EVENT

    public class FogEvent : TimeEvent
    {
        public float duration;
        public bool enabled;
        /// <summary>
        /// Stored as a Vector3, not an XNA Color.
        /// </summary>
        public Vector3 color;

        public float fromFogStartDistance;
        public float fromFogEndDistance;

        public float toFogStartDistance;
        public float toFogEndDistance;
    }

    //ANIMATION EVENT

    public class AnimationEvent : TimeEvent
    {
        public string animationObjectName;
        public string animationName;
        public bool loop;
    }

}
