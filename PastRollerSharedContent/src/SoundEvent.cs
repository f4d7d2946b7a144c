/*
 * Timed sound-playback data naming a song path and a difficulty string.
 */
namespace PastRollerSharedContent
{
    public class SoundEvent : TimeEvent
    {
        public string difficulty;
        public string songPath;
    }
}
