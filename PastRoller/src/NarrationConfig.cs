/*
 * Narration gap time and counter position, kept as constants.
 */
namespace PastRoller
{

    public class NarrationConfig
    {
        public const float narrationGapTime = 0.5f;
        public const int narrationCounterX = -130;
        public const int narrationCounterY = 30;
    }
}
