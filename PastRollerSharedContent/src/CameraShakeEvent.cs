/*
 * Timed camera-shake data: a start time, duration and magnitude, without logic.
 */
namespace PastRollerSharedContent
{
    public class CameraShakeEvent : TimeEvent
    {
        public float duration;
        public float magnitude;
    }
}
