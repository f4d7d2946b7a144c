/*
 * Timed vibration data bounded by the inherited start time and endTime, with bpm, pulse duration
 * and frequencies.
 */
namespace PastRollerSharedContent
{
    public class VibrationEvent : TimeEvent
    {
        public float endTime;
        public float bpm;
        public float vibrationDuration;
        public float[] vibrationFrequencies;
        public string motor; // left/right/both/pulsing
    }
}
